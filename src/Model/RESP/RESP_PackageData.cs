/*
 * The chest contents from JSON; PackageBehaviour reads its data list of owned PackageItems.
 */
using System.Collections.Generic;
using Model.Package;
using Newtonsoft.Json;

namespace Model.RESP
{
    public class RESP_PackageData
    {
        [JsonProperty]
        public List<PackageItem> data { get; set; }
    }
}
