/*
 * Holds what a notification subscription needs: the device access and options of the pipeline that
 * created it, the id of the pipeline to run on notification, the config item to refresh, and a Get
 * binding for the package, resolved once at construction. LastHeardFrom records the latest
 * contact.
 */
using System;
using MelteRo.Binding;

namespace MelteRo.Pipes
{
    internal class Subscription
    {
        public Subscription(IPipeline pipeline, string notifyPipeline, string refreshConfigItem, string packageId)
        {
            this.access = pipeline.Access;
            this.options = pipeline.Options;
            this.xFormId = notifyPipeline;
            this.refreshItemId = refreshConfigItem;
            this.packageBinding = BindingFactory.Instance.GetPackageItemBinding(RequestOperationType.Get, packageId);
        }

        public DeviceAccess Access
        {
            get { return this.access; }
        }
        public RequestOptions Options
        {
            get { return this.options; }
        }
        public string NotifyPipeline
        {
            get { return this.xFormId; }
        }

        public EapBindingPackage PackageBinding
        {
            get { return this.packageBinding; }
        }

        DeviceAccess access;
        RequestOptions options;
        string xFormId;

        string refreshItemId;

        EapBindingPackage packageBinding;

        /// <summary>
        /// Holds DateTime.MinValue, the default, until Touch or the setter runs; Touch stores local
        /// rather than UTC time.
        /// </summary>
        DateTime lastHeardFromDate;
        public DateTime LastHeardFrom
        {
            get { return this.lastHeardFromDate; }
            set { this.lastHeardFromDate = value; }
        }
        public string RefreshConfigItemId
        {
            get { return refreshItemId; }
        }

        public void Touch()
        {
            // Records the current local date and time of the contact.
            this.lastHeardFromDate = DateTime.Now;
        }
    }
}
