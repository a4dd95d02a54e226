/*
 * Maps integer application ids to a closed set of shared ApplicationType instances, so callers can
 * compare them by reference.
 */
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    public sealed class ApplicationType
    {
        public int ApplicationId { get; private set; }

        /// <summary>
        /// avatar_registration service type application
        /// </summary>
        public static readonly ApplicationType AvatarRegistration = new ApplicationType(1);

        /// <summary>
        /// other service type application
        /// </summary>
        public static readonly ApplicationType Other = new ApplicationType(0);

        /// <summary>
        /// Private, so the two static fields are the only instances and reference equality between
        /// them holds.
        /// </summary>
        private ApplicationType(int applicationId)
        {
            this.ApplicationId = applicationId;
        }

        public static ApplicationType GetApplicationType(int applicationId)
        {
            // Each call builds a new list and scans it by id; any unmatched id, such as 5, returns
            // Other, which looks the same as an explicit 0.
            List<ApplicationType> list = new List<ApplicationType>();
            list.Add(ApplicationType.AvatarRegistration);
            list.Add(ApplicationType.Other);
            foreach (ApplicationType type in list)
            {
                if (type.ApplicationId == applicationId)
                {
                    return type;
                }
            }
            return ApplicationType.Other;
        }
    }
}
