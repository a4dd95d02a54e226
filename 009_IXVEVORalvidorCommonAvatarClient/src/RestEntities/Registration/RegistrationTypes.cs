namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Registration
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
    using Newtonsoft.Json;

    /// <summary>
    /// The firmware version.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchFileName", Justification = "This is cohesive when considering serialized entities.")]
    public class FirmwareVersion
    {
        /// <summary>
        /// Gets or sets the revision.
        /// </summary>
        [JsonProperty(PropertyName = "revision")]
        public string Revision { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        [JsonProperty(PropertyName = "date")]
        public string Date { get; set; }
    }

    /// <summary>
    /// Constructs a refresh entity.
    /// </summary>
    public class RefreshEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RefreshEntity"/> class. 
        /// </summary>
        public RefreshEntity()
        {
            // Version is a JSON number here (1.0), while RegistrationEntity.Version is the string
            // "1.0"; changing either type changes the JSON the other side receives.
            this.Version = 1.0;
            // Every refresh sends this same reason unless the caller sets CredentialRefreshReason
            // after construction.
            this.CredentialRefreshReason = "application_key_mismatch";
            this.ApplicationId = PostcardConstants.SvcConnectivityApplicationId;
            // No NullValueHandling is set on this property, so with default serializer settings it
            // is written as "firmware_version": null rather than left out.
            this.FirmwareVersion = null;
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public double Version { get; set; }

        /// <summary>
        /// Gets or sets the credential refresh reason.
        /// </summary>
        [JsonProperty(PropertyName = "credential_refresh_reason")]
        public string CredentialRefreshReason { get; set; }

        /// <summary>
        /// Gets or sets the application id.
        /// </summary>
        [JsonProperty(PropertyName = "application_id")]
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        [JsonProperty(PropertyName = "firmware_version")]
        public FirmwareVersion FirmwareVersion { get; set; }
    }

    /// <summary>
    /// Constructs a registration entity.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "Property order is important to this entity.")]
    public class RegistrationEntity
    {
        /// <summary>
        /// The avatar version.
        /// </summary>
        private string avatarVersion = "1.0";

        /// <summary>
        /// The connector language.
        /// </summary>
        private string connectorLanguage;

        /// <summary>
        /// The entity additional ids.
        /// </summary>
        private List<int> entityAdditionalIds = new List<int>();

        /// <summary>
        /// The entity classifier.
        /// </summary>
        private string entityClassifier = "jamc";

        /// <summary>
        /// The entity domain.
        /// </summary>
        private string entityDomain = "JAMC_2016";

        /// <summary>
        /// The entity id.
        /// </summary>
        private string entityId;

        /// <summary>
        /// The entity info entries.
        /// </summary>
        private List<EntityEntry> entityInfoEntries = new List<EntityEntry>();

        /// <summary>
        /// The entity model.
        /// </summary>
        private string entityModel = "JAMC";

        /// <summary>
        /// The entity name.
        /// </summary>
        private string entityName = "JAMC 2016";

        /// <summary>
        /// The entity type.
        /// </summary>
        private string entityType = "services";

        /// <summary>
        /// The entity version.
        /// </summary>
        private EntityVersion entityVersion = new EntityVersion("JM1.0", DateTime.Now);

        /// <summary>
        /// The request originator.
        /// </summary>
        private string requestOriginator = "JAMC";

        /// <summary>
        /// The country and region name.
        /// </summary>
        private string countryAndRegionName;

        /// <summary>
        /// The ownership counter.
        /// </summary>
        private int ownershipCounter;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationEntity"/> class. 
        /// </summary>
        /// <param name="connectorId">
        /// The connector id.
        /// </param>
        /// <param name="connectorLanguage">
        /// The connector language.
        /// </param>
        /// <param name="connectorCountry">
        /// The connector country.
        /// </param>
        public RegistrationEntity(Guid connectorId, string connectorLanguage, string connectorCountry)
        {
            // Guid.ToString() uses the "D" format: 32 lowercase hex digits in 8-4-4-4-12 groups
            // with hyphens, 36 characters in all.
            this.entityId = connectorId.ToString();
            // Language and country are stored as given, with no check, so a null here is
            // serialized as a JSON null.
            this.connectorLanguage = connectorLanguage;
            this.countryAndRegionName = connectorCountry;
            // Every new instance starts with these three entries, in this order, and entity_info
            // keeps that order. The collection is exposed live, so a caller adding an existing
            // info_type produces a duplicate entry.
            this.entityInfoEntries.Add(new EntityEntry("enterprise_name", "hp"));
            this.entityInfoEntries.Add(new EntityEntry("service_contact", "IXVEVO Support Team"));
            this.entityInfoEntries.Add(new EntityEntry("service_contact_email", "helpdesk@vendor.example"));
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [JsonProperty(PropertyName = "version", Order = 1)]
        public string Version
        {
            // The JsonProperty Order values 1 to 14 fix the member order in the output JSON. A new
            // property needs its own Order value, or the existing order is no longer guaranteed.
            get
            { 
                return this.avatarVersion; 
            }

            set
            { 
                this.avatarVersion = value; 
            }
        }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        [JsonProperty(PropertyName = "entity_id", Order = 2)]
        public string EntityId
        {
            get 
            { 
                return this.entityId; 
            }

            set 
            { 
                this.entityId = value; 
            }
        }

        /// <summary>
        /// Gets or sets the entity model.
        /// </summary>
        [JsonProperty(PropertyName = "entity_model", Order = 3)]
        public string EntityModel
        {
            get 
            { 
                return this.entityModel; 
            }

            set 
            { 
                this.entityModel = value; 
            } 
        }

        /// <summary>
        /// Gets or sets the entity name.
        /// </summary>
        [JsonProperty(PropertyName = "entity_name", Order = 4)]
        public string EntityName
        {
            get 
            { 
                return this.entityName; 
            }

            set 
            { 
                this.entityName = value; 
            }
        }

        /// <summary>
        /// Gets or sets the entity type.
        /// </summary>
        [JsonProperty(PropertyName = "entity_type", Order = 5)]
        public string EntityType
        {
            get 
            { 
                return this.entityType; 
            }

            set 
            { 
                this.entityType = value; 
            }
        }

        /// <summary>
        /// Gets or sets the entity domain.
        /// </summary>
        [JsonProperty(PropertyName = "entity_domain", Order = 6)]
        public string EntityDomain
        {
            get 
            { 
                return this.entityDomain; 
            }

            set 
            { 
                this.entityDomain = value; 
            }
        }

        /// <summary>
        /// Gets or sets the country and region name.
        /// </summary>
        [JsonProperty(PropertyName = "country_and_region_name", Order = 7)]
        public string CountryAndRegionName
        {
            get 
            { 
                return this.countryAndRegionName; 
            }

            set 
            { 
                this.countryAndRegionName = value; 
            }
        }

        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        [JsonProperty(PropertyName = "language", Order = 8)]
        public string Language
        {
            // The JSON name is "language" but the value is the connector language passed to the
            // constructor.
            get 
            { 
                return this.connectorLanguage; 
            }

            set 
            { 
                this.connectorLanguage = value; 
            }
        }

        /// <summary>
        /// Gets or sets the ownership counter.
        /// </summary>
        [JsonProperty(PropertyName = "reset_counter", Order = 9)]
        public int OwnershipCounter
        {
            // Serialized as "reset_counter". Being an int it is always written, as 0 when never
            // set.
            get 
            { 
                return this.ownershipCounter; 
            }

            set 
            { 
                this.ownershipCounter = value; 
            }
        }

        /// <summary>
        /// Gets or sets the request originator.
        /// </summary>
        [JsonProperty(PropertyName = "request_originator", Order = 10)]
        public string RequestOriginator
        {
            get 
            { 
                return this.requestOriginator; 
            }

            set 
            { 
                this.requestOriginator = value; 
            }
        }

        /// <summary>
        /// Gets or sets the entity version.
        /// </summary>
        [JsonProperty(PropertyName = "entity_version", Order = 11)]
        public EntityVersion EntityVersion
        {
            // The default EntityVersion takes DateTime.Now, local time, when the entity is
            // constructed, not when it is serialized.
            get
            {
                return this.entityVersion;
            }

            set
            {
                this.entityVersion = value;
            }
        }

        /// <summary>
        /// Gets the entity additional ids.
        /// </summary>
        [JsonProperty(PropertyName = "entity_additional_ids", Order = 12)]
        public ICollection<int> EntityAdditionalIds
        {
            // No setter: callers add ids through the returned list itself. Left untouched, it
            // serializes as an empty array [].
            get
            {
                return this.entityAdditionalIds;
            }
        }

        /// <summary>
        /// Gets the entity info entries.
        /// </summary>
        [JsonProperty(PropertyName = "entity_info", Order = 13)]
        public ICollection<EntityEntry> EntityInfoEntries
        {
            get
            {
                // This is the live list that already holds the three constructor entries, so
                // clearing it removes those defaults as well.
                return this.entityInfoEntries;
            }
        }

        /// <summary>
        /// Gets or sets the entity classifier.
        /// </summary>
        [JsonProperty(PropertyName = "entity_classifier", Order = 14)]
        public string EntityClassifier
        {
            get
            {
                return this.entityClassifier;
            }

            set
            {
                this.entityClassifier = value;
            }
        }
    }

    /// <summary>
    /// The entity additional id.
    /// </summary>
    public class EntityAdditionalId
    {
        /// <summary>
        /// Gets or sets the id type.
        /// </summary>
        [JsonProperty(PropertyName = "id_type", Order = 1)]
        public string IdType { get; set; }

        /// <summary>
        /// Gets or sets the id value.
        /// </summary>
        [JsonProperty(PropertyName = "id_value", Order = 2)]
        public string IdValue { get; set; }
    }

    /// <summary>
    /// The entity entry.
    /// </summary>
    public class EntityEntry
    {
        /// <summary>
        /// The info type.
        /// </summary>
        private string infoType;

        /// <summary>
        /// The info value.
        /// </summary>
        private string infoValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityEntry"/> class. 
        /// </summary>
        /// <param name="infoType">
        /// The info type.
        /// </param>
        /// <param name="infoValue">
        /// The info value.
        /// </param>
        public EntityEntry(string infoType, string infoValue)
        {
            this.infoType = infoType;
            this.infoValue = infoValue;
        }

        /// <summary>
        /// Gets the info type.
        /// </summary>
        [JsonProperty(PropertyName = "info_type", Order = 1)]
        public string InfoType
        {
            get { return this.infoType; }
        }

        /// <summary>
        /// Gets the info value.
        /// </summary>
        [JsonProperty(PropertyName = "info_value", Order = 2)]
        public string InfoValue
        {
            get { return this.infoValue; }
        }
    }

    /// <summary>
    /// The entity response.
    /// </summary>
    public class EntityResponse
    {
        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the cloud id.
        /// </summary>
        [JsonProperty(PropertyName = "cloud_id")]
        public string CloudId { get; set; }

        /// <summary>
        /// Gets or sets the configurations.
        /// </summary>
        [JsonProperty(PropertyName = "configurations")]
        public IList<Connectivity.Link> Configurations { get; set; }
    }
}
