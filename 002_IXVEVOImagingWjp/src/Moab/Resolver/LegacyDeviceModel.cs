namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    /// <summary>
    /// Some names share a value. MIO_HP_DEVICE_BASE and PTR_UNDEF are both 0, and
    /// MIO_HP_DEVICE_BASE_SPEC and PTR_CJ are both 9000. ToString may return either name, so
    /// compare numeric values, not names.
    /// </summary>
    public enum LegacyDeviceModel
    {
        /// <summary>
        /// Values fall in bands: MIO models start at 0, IXVEVO non-MIO models at 10000 and
        /// non-IXVEVO models at 11000. The range a value falls in tells which band it belongs to.
        /// </summary>
        MIO_HP_DEVICE_BASE = 0,
        MIO_HP_DEVICE_BASE_SPEC = 9000,
        NON_MIO_HP_DEVICE_BASE = 10000, /* HP non-MIO devices */
        NON_HP_DEVICE_BASE = 11000,	/* Non-HP devices */

        /* MIO Legacy Printers */

        PTR_UNDEF = 0,
        PTR_LJIIISI = 1,
        PTR_CLJ = 2,
        PTR_LJ4 = 3,
        PTR_DJ = 4,
        PTR_LJ4SI = 5,
        PTR_PJXL300 = 6,
        PTR_DJ1200C = 7,
        PTR_DJ650C = 8,
        PTR_DJ600 = 9,
        PTR_LJ4PLUS = 10,
        PTR_LJ5SI = 11,
        PTR_LJ4V = 12,
        PTR_GASCHROMO = 13,
        PTR_DJ1600C = 14, /* before supporting thrid party */
        PTR_LJ5 = 15,
        PTR_CLJ5 = 16,
        /// <summary>
        /// Values 17 to 19 are unassigned.
        /// </summary>
        PTR_DJ750C = 20,
        PTR_DJ755CM = 21,
        PTR_DJ_GENERIC = 22,

	/* MIO LEGACY Printers new ones (minus tray support) */
        PTR_CJ = 9000, /* Color Jet, should inc. if others are added*/

	/* non-MIO LEGACY HP printers */
        PTR_LJ2_3 = NON_MIO_HP_DEVICE_BASE,
        PTR_LJII = (PTR_LJ2_3 + 1),
        PTR_LJIID = (PTR_LJ2_3 + 2),
        PTR_LJIIP = (PTR_LJ2_3 + 3),
        PTR_LJIII = (PTR_LJ2_3 + 4), 
        PTR_LJIIID = (PTR_LJ2_3 + 5),
        PTR_LJIIIP = (PTR_LJ2_3 + 6),
        PTR_LJ4L = (PTR_LJ2_3 + 7),
        PTR_DJ200 = (PTR_LJ2_3 + 8),
        PTR_LJ4P = (PTR_LJ2_3 + 9),
        PTR_PJXL = (PTR_LJ2_3 + 10),
        PTR_LJ_IIPPLUS = (PTR_LJ2_3 + 11),
        PTR_LJ4PJ = (PTR_LJ2_3 + 12),
        PTR_LJ5P = (PTR_LJ2_3 + 13),
        PTR_LJ5L = (PTR_LJ2_3 + 14),
        PTR_LJ4LC = (PTR_LJ2_3 + 15),
        PTR_LJ4LJPRO = (PTR_LJ2_3 + 16),
        PTR_DJ250C = (PTR_LJ2_3 + 17),
        PTR_DJ230 = (PTR_LJ2_3 + 18),
        PTR_DJ220 = (PTR_LJ2_3 + 19),
        PTR_DJ500 = (PTR_LJ2_3 + 20),
        PTR_DJ500C = (PTR_LJ2_3 + 21),
        PTR_DJ550 = (PTR_LJ2_3 + 22),
        PTR_DJ550C = (PTR_LJ2_3 + 23),
        PTR_DJ520 = (PTR_LJ2_3 + 24),
        PTR_DJ520C = (PTR_LJ2_3 + 25),
        PTR_DJ540 = (PTR_LJ2_3 + 26),
        PTR_DJ560 = (PTR_LJ2_3 + 27),
        PTR_DJ560C = (PTR_LJ2_3 + 28),
        PTR_DkJ600 = (PTR_LJ2_3 + 29),
        PTR_DkJ660C = (PTR_LJ2_3 + 30), 
        PTR_DkJ850C = (PTR_LJ2_3 + 31),
        PTR_LJ6P = (PTR_LJ2_3 + 32),
        PTR_DkJ870C = (PTR_LJ2_3 + 33),
        PTR_SJ4SI = (PTR_LJ2_3 + 34),
        PTR_SJ5SI = (PTR_LJ2_3 + 35),
        PTR_DkJ680C = (PTR_LJ2_3 + 36),
        PTR_LJ6L = (PTR_LJ2_3 + 37),

	/* non-MIO LEGACY LEXMARK printers */
        PTR_LM_4037 = NON_HP_DEVICE_BASE,
        PTR_LM_4039 = (PTR_LM_4037 + 1),
        PTR_LM_4047 = (PTR_LM_4037 + 2),
        PTR_LM_WINWRITER_600 = (PTR_LM_4037 + 3),
        PTR_LM_OPTRA_LXI = (PTR_LM_4037 + 4)
    };
}
