/*
 * Base for a module model, typed by its repository value and by its validation-error enum. The
 * constructor checks the identity fields and builds the fixed spec properties. Specifications
 * lazily joins the subclass Properties with ExtraProperties, and Localize walks that list after
 * replacing the name, caution and description. ValidationError drives the derived validity
 * properties and their change notifications, and CommPort is guarded by a lock. Serialize writes
 * the module as indented JSON.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Ports;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IOGuide2.Core.Utilities;
using IOGuide2.Core.Extensions;

namespace IOGuide2.Core.Models
{
    public abstract class SolmetorModule<T, C> : SolmetorModelBase, ISolmetorModule
        where T : class, IRepositoryValue
        where C : Enum
    {
        #region Variables

        /// <summary>
        /// Guards the comm port field, and subclasses can lock on it too.
        /// </summary>
        protected readonly Object _lockObject = new Object();
        ICommPort _port = null;
        string _onlineDocURL = null;
        int _curPowerDissipation = 0;
        int _totalPowerDissipation = 0;
        int _totalPowerSupply = 0;

        /// <summary>
        /// Holds the enum's default value until it is first set.
        /// </summary>
        C _validationError;
        protected List<ISpecParam> _properties;

        List<ISpecParam> _specifications;

        #endregion

        #region Properties

        [JsonIgnore]
        IRepositoryValue ISolmetorModule.RepositoryValue => this.RepositoryValue;

        [JsonIgnore]
        public T RepositoryValue { get; internal set; }

        public LocalizeTable LocalizeTable { get; }

        [JsonIgnore]
        public string OnlineDocURL 
        { 
            get => _onlineDocURL;
            set
            {
                // Set returns true only when the value changed, so HasOnlineDoc is announced only
                // then.
                if(Set(ref _onlineDocURL, value))
                    RaisePropertyChanged(nameof(HasOnlineDoc));
            }
        }

        [JsonIgnore]
        public bool HasOnlineDoc => !string.IsNullOrWhiteSpace(this.OnlineDocURL);

        [JsonIgnore]
        public SpecFileInfo SpecFileInfo { get; set; }

        [JsonProperty(Order = 0), JsonConverter(typeof(UShortHexJsonConverter))]
        public ushort DeviceID { get; }

        [JsonProperty(Order = 0)]
        public string Series { get; }

        [JsonProperty(Order = 0)]
        public string ModelName { get; }

        [JsonProperty(Order = 0)]
        public string Image { get; }

        [JsonProperty(Order = 0)]
        public Revision FirmwareVersion { get; }

        /// <summary>
        /// Null when no repository value or no version enum set is attached.
        /// </summary>
        [JsonIgnore]
        public CompatibleRevision CompatibleRevision => this.RepositoryValue?.FirmwareVersionEnumSet?.GetCompatibleRevision(this.FirmwareVersion);

        [JsonIgnore]
        public abstract string BaseName { get; }

        [JsonProperty(Order = 0, IsReference = false)]
        public Dimension ModuleSize => this.ModuleSizeProperty.RawValue;

        [JsonIgnore]
        public abstract int InputLength { get; }

        [JsonIgnore]
        public abstract int OutputLength { get; }

        [JsonProperty(Order = 2000)]
        public int IOPowerDissipation => this.IOPowerDissipationProperty.RawValue;

        [JsonProperty(Order = 0)]
        public string Caution
        {
            // Null when the constructor got no caution text.
            get => this.CautionProperty?.RawValue;
            private set
            {
                // Without a CautionProperty the value is dropped, so Localize cannot add a caution
                // to a module built without one.
                if (this.CautionProperty != null)
                    this.CautionProperty.RawValue = value;
            }
        }

        [JsonIgnore]
        public CautionProperty CautionProperty { get; }

        [JsonIgnore]
        public ModelNameProperty ModelNameProperty { get; }

        [JsonIgnore]
        public DescFileFWVersionProperty DescFileFWVersionProperty { get; }

        [JsonIgnore]
        public ModuleSizeProperty ModuleSizeProperty { get; }

        [JsonIgnore]
        public IOPowerDissipationProperty IOPowerDissipationProperty { get; }

        [JsonIgnore]
        public abstract IEnumerable<ISpecParam> Properties { get; }

        [JsonProperty(Order = 2000, ItemIsReference = false)]
        public IList<ExtraProperty> ExtraProperties { get; }

        /// <summary>
        /// Both accessors take the lock, so a read never overlaps a write from another thread.
        /// </summary>
        [JsonIgnore]
        public ICommPort CommPort { get { lock (_lockObject) { return _port; } } protected set { lock (_lockObject) { Set(ref _port, value); } } }

        [JsonIgnore]
        public abstract bool IsSynchronizing { get; }

        [JsonIgnore]
        public abstract bool IsMonitoring { get; }

        [JsonIgnore]
        public abstract bool IsCommunicating { get; }

        [JsonIgnore]
        public abstract bool CanCommunicate { get; }

        [JsonIgnore]
        public int CurPowerDissipation
        {
            get => _curPowerDissipation;
            // These internal setters raise change notifications only when the value really
            // changes.
            internal set => Set(ref _curPowerDissipation, value);
        }

        [JsonIgnore]
        public int TotalPowerDissipation
        {
            get => _totalPowerDissipation;
            internal set => Set(ref _totalPowerDissipation, value);
        }

        [JsonIgnore]
        public int TotalPowerSupply
        {
            get => _totalPowerSupply;
            internal set => Set(ref _totalPowerSupply, value);
        }

        [JsonIgnore]
        public IList<ISpecParam> Specifications
        {
            get
            {
                // Built once on the first read, so Properties or ExtraProperties entries added
                // later are not included.
                if (_specifications == null)
                {
                    _specifications = new List<ISpecParam>();
                    _specifications.AddRange(Properties);
                    _specifications.AddRange(ExtraProperties);
                }

                return _specifications;
            }
        }

        [JsonIgnore]
        public C ValidationError
        {
            get => _validationError;
            internal set
            {
                // The three dependent properties are announced only when the error value actually
                // changes.
                if (Set(ref _validationError, value))
                {
                    RaisePropertyChanged(nameof(IsConfigValid));
                    RaisePropertyChanged(nameof(ValidationLevel));
                    RaisePropertyChanged(nameof(HasValidationError));
                }
            }
        }

        [JsonIgnore]
        public bool IsConfigValid => this.ValidationLevel == ValidationLevel.Valid;

        [JsonIgnore]
        public bool HasValidationError => this.ValidationLevel == ValidationLevel.Error;

        /// <summary>
        /// IsConfigValid and HasValidationError both read this level, so they change together with
        /// ValidationError.
        /// </summary>
        [JsonIgnore]
        public ValidationLevel ValidationLevel => this.ValidationError.GetHighestLevel();

        /// <summary>
        /// Reads RepositoryValue without a null check, so it must be set first; older versions are
        /// listed only on the module at the latest version, and a module with older firmware gets
        /// null.
        /// </summary>
        [JsonIgnore]
        public IList OldVersions => (this.FirmwareVersion == this.RepositoryValue.LatestVersion) ? this.RepositoryValue.OldVersions : null;

        #endregion

        #region Constructors

        public SolmetorModule(string modelName, ushort deviceID, string series, Revision firmwareVersion, string image, Dimension moduleSize, string caution, int ioPowerDissipation)
        {
            if (string.IsNullOrEmpty(modelName))
                throw new ArgumentNullException(nameof(modelName));
            if (string.IsNullOrEmpty(series))
                throw new ArgumentNullException(nameof(series));

            ModelName = modelName;
            DeviceID = deviceID;
            Series = series;
            // Model name, series and firmware version are required, while image and caution may be
            // empty.
            FirmwareVersion = firmwareVersion ?? throw new ArgumentNullException(nameof(firmwareVersion));
            Image = image;

            // An empty caution leaves CautionProperty null, and Caution and Localize depend on
            // that.
            if (!string.IsNullOrEmpty(caution))
                CautionProperty = new CautionProperty(caution);

            ModelNameProperty = new ModelNameProperty(this);
            ModuleSizeProperty = new ModuleSizeProperty(moduleSize);
            DescFileFWVersionProperty = new DescFileFWVersionProperty(this);
            IOPowerDissipationProperty = new IOPowerDissipationProperty(ioPowerDissipation);

            LocalizeTable = new LocalizeTable();
            // Both are created here so that Specifications can add ExtraProperties without a null
            // check.
            ExtraProperties = new List<ExtraProperty>();
        }

        #endregion

        #region Abstract Methods

        public abstract void Init();

        public abstract void SetCommPort(ICommPort port);

        public abstract void SetOffline();

        public abstract void SetParameterOffline();

        public abstract void SetProcessImageOffline();

        public abstract Task ParameterReadAsync(CancellationToken cancelToken);

        public abstract Task ParameterWriteAsync(CancellationToken cancelToken);

        public abstract Task ParameterCopyOnlineValueAsync(bool isCommunicating, CancellationToken cancelToken);

        public abstract IEnumerable<IParam> GetParameters();

        #endregion

        #region Methods

        public string Serialize()
        {
            // Writes indented JSON, and members marked JsonIgnore are skipped.
            return JsonUtility.SerializeObject(this, Formatting.Indented);
        }

        public virtual void Localize(ILocalizeConverter converter)
        {
            // A null from the converter means there is no translation, so the current value is
            // kept.
            string name = converter.Localize(this.LocalizeTable, nameof(Name));
            if (name != null)
                this.Name = name;

            string caution = converter.Localize(this.LocalizeTable, nameof(Caution));
            if (caution != null)
                this.Caution = caution;

            string description = converter.Localize(this.LocalizeTable, nameof(Description));
            if (description != null)
                this.Description = description;

            // Reading Specifications here builds the cached list if it does not exist yet.
            foreach (var specification in this.Specifications)
                specification.Localize(converter);
        }

        #endregion
    }
}
