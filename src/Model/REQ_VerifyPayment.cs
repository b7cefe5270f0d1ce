/*
 * Carries a receipt, password and product id with an integer verify type, and Json.NET writes each
 * one under its own property name.
 */
using Newtonsoft.Json;

namespace Model
{
    public class REQ_VerifyPayment
    {
        [JsonProperty]
        public int verifyType { get; set; }
        [JsonProperty]
        public string receiptData { get; set; }
        [JsonProperty]
        public string password { get; set; }
        [JsonProperty]
        public string productId { get; set; }

        /// <summary>
        /// This is the only constructor, so Json.NET calls it when deserializing and matches JSON
        /// keys to these parameter names.
        /// </summary>
        public REQ_VerifyPayment(int verifyType, string receiptData, string password, string productId)
        {
            this.verifyType = verifyType;
            this.receiptData = receiptData;
            this.password = password;
            this.productId = productId;
        }
    }
}
