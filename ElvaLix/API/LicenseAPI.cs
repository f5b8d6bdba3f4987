/*
 * Talks to a remote licensing service over HTTP and keeps a local record of an activated sale.
 * CheckLicense posts the sale code, customer details and the first network interface's physical
 * address. When the service accepts them, it reads the product code from the returned license JSON
 * and has CreateFile write the sale code and product code, one per line, to a .dat file under the
 * roaming application data folder. IsHaveLicense later reads that file back and asks the service,
 * through IsSaleExists, whether the stored sale code still exists. ActivateFreeVersion posts name
 * and email to a separate endpoint, and every request goes through the HttpClient taken from
 * Globals.
 */
using System.Net.NetworkInformation;

namespace ElvaLix.API
{
    public class LicenseAPI
    {
        /// <summary>
        /// Copied from Globals when the instance is constructed, so every request made by this
        /// object uses that one shared client instead of creating its own.
        /// </summary>
        private HttpClient _client = Globals.Client;

        private const string BaseURL = "https://licensing.example/api/checklicense";
        private const string BaseURLExist = "https://licensing.example/api/issaleexists";

        private const string BaseURLFreeVersion = "https://product.example/api/generatelicensekey";

        private const string SECRET = "<LICENSE_SECRET>";
        private const string FREESECRET = "<FREE_LICENSE_SECRET>";
        private const string OPENAI_SECRET = "<OPENAI_API_KEY>";

        /// <summary>
        /// Posts name, email and the free-version secret as a form and returns "active" when the
        /// response's "result" converts to true; otherwise it returns the text of "reason". The
        /// HTTP status code is not checked, so a body that is not JSON, or lacks either key, throws
        /// to the caller.
        /// </summary>
        public async Task<string> ActivateFreeVersion(string email, string orderCode, string name)
        {

            var allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            var macAddress = Convert.ToString(allNetworkInterfaces[0].GetPhysicalAddress());

            var keyValues = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("name", name),
            new KeyValuePair<string, string>("email", email),
            new KeyValuePair<string, string>("secret", FREESECRET)
        };

            var content = new FormUrlEncodedContent(keyValues);

            var request = new HttpRequestMessage(HttpMethod.Post, BaseURLFreeVersion)
            {
                Content = content
            };

            HttpResponseMessage response = await _client.SendAsync(request);
            var responseContent = await response.Content.ReadAsStringAsync();

            var jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(responseContent);

            // Json.NET yields a bool for JSON true/false, and Convert.ToBoolean also accepts the
            // strings "true"/"false", so either form from the server is handled.
            if (Convert.ToBoolean(jsonObject["result"]))
            {
                return "active";
            }
            else
            {
                return jsonObject["reason"].ToString();
            }


        }
        /// <summary>
        /// Returns (status, product code): ("active", code) when the server accepts and the file is
        /// written, (file error message, code) when the write fails, and (server "value" text,
        /// empty string) when the server rejects the sale.
        /// </summary>
        public async Task<(string, string)> CheckLicense(string email, string orderCode, string name)
        {
            var allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            // Uses whichever interface the OS enumerates first; PhysicalAddress.ToString gives
            // bare hex digits, e.g. bytes 00-11-22-AA-BB-CC become "001122AABBCC". An empty
            // interface list makes index 0 throw.
            var macAddress = Convert.ToString(allNetworkInterfaces[0].GetPhysicalAddress());

            // The form keys, including the spelling "macAddres", are the names this endpoint
            // receives and must match exactly.
            var keyValues = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("secret", SECRET),
                new KeyValuePair<string, string>("salecode", orderCode),
                new KeyValuePair<string, string>("custemail", email),
                new KeyValuePair<string, string>("custname", name),
                new KeyValuePair<string, string>("macAddres", macAddress)
            };

            var content = new FormUrlEncodedContent(keyValues);

            var request = new HttpRequestMessage(HttpMethod.Post, BaseURL)
            {
                Content = content
            };

            HttpResponseMessage response = await _client.SendAsync(request);
            var responseContent = await response.Content.ReadAsStringAsync();

            var jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(responseContent);

            if (Convert.ToBoolean(jsonObject["result"]))
            {
                // "value" carries the license as JSON text, so it is parsed a second time into
                // LicenseData. If it arrives as a nested object, JObject.ToString still produces
                // its JSON text, so both shapes work.
                var value = jsonObject["value"].ToString();
                var licenseData = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenseData>(value);
                var prodCode = licenseData.Product.Code;
                // The local file is written only after the server accepts the sale; IsHaveLicense
                // depends on that file existing.
                var result = CreateFile(orderCode, prodCode);

                if (result.Item1)
                    return ("active", prodCode);
                else
                    return (result.Item2, prodCode);

            }
            else
            {
                // On rejection "value" holds the message for the caller, and no product code is
                // available, so an empty string fills that slot.
                return (jsonObject["value"].ToString(), string.Empty);
            }
        }

        /// <summary>
        /// Overwrites the file with "saleCode\nprodcode", e.g. sale "S1" and product "P9" give the
        /// text "S1\nP9". Both branches write the same content; the first also creates the folder.
        /// Any exception is caught and returned as (false, message) instead of being thrown.
        /// </summary>
        public (bool, string) CreateFile(string saleCode, string prodcode)
        {
            // ApplicationData resolves to the roaming profile folder, not the local one the
            // variable name suggests.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string filePath = Path.Combine(localAppData, Globals.COMPANY_NAME, Globals.APP_NAME, Globals.APP_NAME + ".dat");

            string directoryPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryPath))
            {
                try
                {
                    // File.WriteAllText does not create missing folders, so the directory must
                    // exist before the write.
                    Directory.CreateDirectory(directoryPath);
                    File.WriteAllText(filePath, saleCode + "\n" + prodcode);
                    return (true, "Success");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error creating directory: " + ex.Message);
                    return (false, ex.Message);

                }
            }
            else
            {
                try
                {
                    string fileData = saleCode + "\n" + prodcode;
                    File.WriteAllText(filePath, fileData);
                    return (true, "Success");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error writing to file: " + ex.Message);
                    return (false, ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns (sale still exists, product code, sale code). A missing or empty file gives
        /// (false, "", ""). Any exception, including a network failure in IsSaleExists, gives
        /// (false, message, ""), with the message in the product-code slot, so callers should check
        /// Item1 before trusting Item2.
        /// </summary>
        public async Task<(bool, string, string)> IsHaveLicense()
        {
            try
            {
                string filedata = string.Empty;
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string filePath = Path.Combine(localAppData, Globals.COMPANY_NAME, Globals.APP_NAME, Globals.APP_NAME + ".dat");

                if (!File.Exists(filePath))
                {
                    return (false, "", "");
                }

                filedata = File.ReadAllText(filePath);

                if (!string.IsNullOrEmpty(filedata))
                {
                    // Splits on the same "\n" separator that CreateFile writes, e.g. "S1\nP9"
                    // gives salecode "S1" and ProdCode "P9". A file without a newline makes index
                    // 1 throw, which the catch turns into a false result.
                    var salecode = filedata.Split("\n")[0];
                    var ProdCode = filedata.Split("\n")[1];

                    // The stored file alone is not accepted as proof; the sale code is re-checked
                    // with the server on every call.
                    var isexist = await IsSaleExists(salecode);

                    return (isexist, ProdCode, salecode);
                }
                else
                {
                    return (false, "", "");
                }
            }
            catch (Exception ex)
            {
                return (false, ex.Message, "");
            }
        }


        /// <summary>
        /// Returns true only when the response has a success status and its "result" converts to
        /// true. A non-success status returns false without reading the body.
        /// </summary>
        private async Task<bool> IsSaleExists(string orderCode)
        {
            var keyValues = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("secret", SECRET),
                new KeyValuePair<string, string>("salecode", orderCode)
            };

            var content = new FormUrlEncodedContent(keyValues);

            var request = new HttpRequestMessage(HttpMethod.Post, BaseURLExist)
            {
                Content = content
            };

            HttpResponseMessage response = await _client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                var responseContent = await response.Content.ReadAsStringAsync();

                var jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(responseContent);

                if (Convert.ToBoolean(jsonObject["result"]))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shape of the product object nested in the license JSON. Json.NET matches these names to
        /// JSON keys without regard to case, and CheckLicense reads only Code.
        /// </summary>
        public class Product
        {

            public int ID { get; set; }
            public string Name { get; set; }
            public string Code { get; set; }
            public string DownloadLink { get; set; }
            public decimal Price { get; set; }
            public int Category { get; set; }
            public string SalesSite { get; set; }
        }

        /// <summary>
        /// Target for the license JSON found in the response's "value" field. CheckLicense uses
        /// only Product.Code from it, so the other fields are filled only as far as the server
        /// sends them.
        /// </summary>
        public class LicenseData
        {
            public int ID { get; set; }
            public string SaleCode { get; set; }
            public DateTime Created { get; set; }
            public string CustomerEmail { get; set; }
            public string CustomerName { get; set; }
            public int Status { get; set; }
            public Product Product { get; set; }
            public string MacAddress { get; set; }
            public decimal Amount { get; set; }
            public DateTime MailedOn { get; set; }
            public bool UpdateNotify { get; set; }
            public bool ListOptIn { get; set; }
            public string Via { get; set; }
            public string CCustCC { get; set; }
            public string State { get; set; }
            public string ActivationCode { get; set; }
            public string CustIPAddr { get; set; }
            public string PhCountry { get; set; }
            public string PhNumber { get; set; }
            public DateTime UpdatedOn { get; set; }
            public string Tag { get; set; }
            public int Validity { get; set; }
            public DateTime EndDate { get; set; }
        }
    }
}
