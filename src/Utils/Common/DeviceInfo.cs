/*
 * Describes one device as a JSON-serializable record, filled by Constance.GetDeviceInfo from
 * Unity's SystemInfo. Newtonsoft.Json reads and writes the private fields marked [JsonProperty],
 * while each public property is [JsonIgnore]. Each value therefore appears once in the JSON, under
 * the field's camelCase name.
 */
using Newtonsoft.Json;

namespace Utils.Common {
    public class DeviceInfo {
        /// <summary>
        /// The JSON key is the field name itself, so renaming any of these fields changes the
        /// serialized key.
        /// </summary>
        [JsonProperty] private string deviceModel;
        [JsonProperty] private string deviceName;
        [JsonProperty] private string deviceUniqueIdentifier;
        [JsonProperty] private string deviceType;
        [JsonProperty] private string operatingSystem;
        [JsonProperty] private string operatingSystemFamily;
        [JsonProperty] private string graphicsDeviceName;
        /// <summary>
        /// The key is serialized as "graphicsDeviceID" with a capital ID, even though the property
        /// spells it GraphicsDeviceId.
        /// </summary>
        [JsonProperty] private int graphicsDeviceID;
        [JsonProperty] private string graphicsDeviceType;
        [JsonProperty] private string graphicsDeviceVendor;
        [JsonProperty] private string fcmCloudKey;
        [JsonProperty] private string basebandVersion;
        /// <summary>
        /// This is an int flag, not a bool; GetDeviceInfo always supplies 0.
        /// </summary>
        [JsonProperty] private int simulator;
        [JsonProperty] private string macAddress;

        /// <summary>
        /// Json.NET can build instances through this constructor and then set the fields from JSON;
        /// fields missing from the input stay null or 0.
        /// </summary>
        public DeviceInfo() {
        }

        /// <summary>
        /// The parameter order differs from the field order (for example fcmCloudKey comes before
        /// simulator and deviceType), so positional callers must follow this signature; swapping
        /// two string arguments compiles but stores values in the wrong fields.
        /// </summary>
        public DeviceInfo(string deviceModel, string deviceName, string deviceUniqueIdentifier, string operatingSystem,
            string graphicsDeviceName, string fcmCloudKey, int simulator, string deviceType, int graphicsDeviceId,
            string graphicsDeviceType, string graphicsDeviceVendor, string operatingSystemFamily,
            string basebandVersion, string macAddress) {
            this.deviceModel = deviceModel;
            this.deviceName = deviceName;
            this.deviceUniqueIdentifier = deviceUniqueIdentifier;
            this.operatingSystem = operatingSystem;
            this.graphicsDeviceName = graphicsDeviceName;
            this.fcmCloudKey = fcmCloudKey;
            this.simulator = simulator;
            this.deviceType = deviceType;
            this.graphicsDeviceID = graphicsDeviceId;
            this.graphicsDeviceType = graphicsDeviceType;
            this.graphicsDeviceVendor = graphicsDeviceVendor;
            this.operatingSystemFamily = operatingSystemFamily;
            this.basebandVersion = basebandVersion;
            this.macAddress = macAddress;
        }

        /// <summary>
        /// Without [JsonIgnore] on the properties, each value would be written twice, e.g. both
        /// "deviceModel" and "DeviceModel".
        /// </summary>
        [JsonIgnore]
        public string DeviceModel {
            get { return deviceModel; }
            set { deviceModel = value; }
        }

        [JsonIgnore]
        public string DeviceName {
            get { return deviceName; }
            set { deviceName = value; }
        }

        [JsonIgnore]
        public string DeviceUniqueIdentifier {
            get { return deviceUniqueIdentifier; }
            set { deviceUniqueIdentifier = value; }
        }

        [JsonIgnore]
        public string DeviceType {
            get { return deviceType; }
            set { deviceType = value; }
        }

        [JsonIgnore]
        public string OperatingSystem {
            get { return operatingSystem; }
            set { operatingSystem = value; }
        }

        [JsonIgnore]
        public string OperatingSystemFamily {
            get { return operatingSystemFamily; }
            set { operatingSystemFamily = value; }
        }

        [JsonIgnore]
        public string GraphicsDeviceName {
            get { return graphicsDeviceName; }
            set { graphicsDeviceName = value; }
        }

        [JsonIgnore]
        public int GraphicsDeviceId {
            get { return graphicsDeviceID; }
            set { graphicsDeviceID = value; }
        }

        [JsonIgnore]
        public string GraphicsDeviceType {
            get { return graphicsDeviceType; }
            set { graphicsDeviceType = value; }
        }

        [JsonIgnore]
        public string GraphicsDeviceVendor {
            get { return graphicsDeviceVendor; }
            set { graphicsDeviceVendor = value; }
        }

        /// <summary>
        /// GetDeviceInfo passes an empty string here, so this property is the only way shown to
        /// give the record a real key before it is serialized.
        /// </summary>
        [JsonIgnore]
        public string FcmCloudKey {
            get { return fcmCloudKey; }
            set { fcmCloudKey = value; }
        }

        [JsonIgnore]
        public int Simulator {
            get { return simulator; }
            set { simulator = value; }
        }

        [JsonIgnore]
        public string BasebandVersion {
            get { return basebandVersion; }
            set { basebandVersion = value; }
        }

        [JsonIgnore]
        public string MacAddress {
            get { return macAddress; }
            set { macAddress = value; }
        }
    }
}
