/*
 * Holds the shared state and getters for a queried device. Each pile property first runs its
 * matching query routine and then returns the pile that routine fills, so reading a property is
 * what starts the query. The SNMP manager is created lazily through the private property and can
 * be dropped with DestroySnmpMgr, after which the next access builds a new one. Subclasses can
 * replace the firmware version OID and the pile getters, and a static helper reshapes paper size
 * tables to match a device's supported sizes.
 */
using System;
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using ApplianceLogger = MelteRo.Steps.MpsBilling.Core.ApplianceLogger;
using NetworkCredential = System.Net.NetworkCredential;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public abstract partial class DeviceTemplate : IDevice
    {
        #region Instance fields

        private NetLibDeviceCredentials credentials;

        protected DeviceAddress DeviceAddress;

        private SnmpManager snmpMgr;

        protected List<Tuple<SnmpGetOperationType, string>> OidsListToQuery;

        protected static ApplianceLogger Log = new ApplianceLogger();

        protected bool PageCountsQueried;
        protected bool TonerInfosQueried;
        protected bool ConsumablesQueried;
        
        protected bool EioInfoQueried;
        private bool gotFwVersion;
        private bool gotFwDateCode;
        private bool gotModelNumber;

        #endregion

        protected internal int KPaperAttr;

        #region Properties

        /// <summary>
        /// Goes through CreateSnmpMgr on each read, so a manager is rebuilt after DestroySnmpMgr
        /// without a separate setup call.
        /// </summary>
        private SnmpManager SnmpManager
        {
            get
            {
                CreateSnmpMgr();
                return snmpMgr;
            }
        }

        protected virtual string DeviceFirmwareVersionOid
        {
            get
            {
                return SnmpDefs.kOID_HP_FW_VERSION;
            }            
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Creates a manager only when the field is null, so repeated calls keep the same instance.
        /// </summary>
        public virtual void CreateSnmpMgr()
        {
            if (snmpMgr == null)
            {
                snmpMgr = new SnmpManager();
            }
        }

        public virtual void DestroySnmpMgr()
        {
            snmpMgr = null;
        }

        /// <summary>
        /// Returns one row per supported size, in the order of supportedPaperSizes, holding the
        /// first dimension entries of the first table row whose first entry equals that size. A
        /// size with no match keeps a row of nulls. For example, sizes {"A4","Letter"}, table
        /// {{"Letter","8.5","11"}} and dimension 2 give {{null,null},{"Letter","8.5"}}. Matched
        /// table rows need at least dimension entries.
        /// </summary>
        internal static string[][] BuildPaperSizeArray(string[] supportedPaperSizes, string[][] paperSizeArray, int dimension)
        {
            var paperListSize = supportedPaperSizes.Length;
            var mediaSizeArray = new string[paperListSize][];
            for (var i = 0; i < paperListSize; i++)
            {
                mediaSizeArray[i] = new string[dimension];
            }

            for (var i = 0; i < paperListSize; i++)
            {
                var paperSize = supportedPaperSizes[i];
                foreach (var marray in paperSizeArray)
                {
                    if (marray[0].Equals(paperSize))
                    {
                        for (var j = 0; j < dimension; j++)
                        {
                            mediaSizeArray[i][j] = marray[j];
                        }
                        break;
                    }
                }
            }

            return mediaSizeArray;
        }
        #endregion

        #region Pile getters
        /// <summary>
        /// Each read calls DoTonerInfoQueries before returning TonerInfoPile, and the other pile
        /// getters below follow the same pattern.
        /// </summary>
        public virtual Pile TonerInfos
        {
            get
            {
                DoTonerInfoQueries();
                return TonerInfoPile;
            }
        }
        
        public virtual Pile Consumables
        {
            get
            {
                DoConsumableQueries();
                return ConsumablesPile;
            }
        }

        public virtual Pile PageCounts
        {
            get
            {
                DoPageCountQueries();
                return PageCountsPile;
            }
        }

        public virtual Pile DeviceLog
        {
            get
            {
                DoDeviceLogQueries();
                return DeviceLogPile;
            }
        }

        public virtual Pile EioInfo
        {
            get
            {
                DoEioInfoQueries();
                return EioInfoPile;
            }
        }

        public Pile PageCountsPile { get; protected set; }

        public Pile TonerInfoPile { get; protected set; }

        public Pile ConsumablesPile { get; protected set; }
        
        /// <summary>
        /// Unlike the other piles, this setter is private, so subclasses cannot assign the device
        /// log pile.
        /// </summary>
        public Pile DeviceLogPile { get; private set; }

        public Pile EioInfoPile { get; protected set; }

        public DeviceAddress Address { get; }
        #endregion

    }
}
