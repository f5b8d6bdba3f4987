/*
 * Sends text prompts to a remote text-generation web API and returns its answer as a string. AskAI
 * maps each ActionEnum value to a relative endpoint path and hands the input to GetResponse, which
 * posts a JSON body holding the model name, the prompt and the user email from Globals. Each call
 * goes through the one HttpClient owned by the instance. Failures come back as strings rather than
 * exceptions: an error text for a non-success status, or null when the reply has no "Response"
 * field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Text;

namespace ElvaLix.Classes
{
    /// <summary>
    /// Class AI Brain provides the functionality to generate text based on the prompt using the remote API.
    /// Generate Title Options
    /// Generate Tags based on the title
    /// Generate Description based on the title 
    /// Generate Hashtags based on the Generated Title
    /// </summary>
    public class AIBrain
    {
        /// <summary>
        /// Created once per AIBrain and reused for every request made through it.
        /// </summary>
        private HttpClient _client;

        public AIBrain()
        {
            _client = new HttpClient();
        }

        /// <summary>
        /// Values are explicit and not in order, so an int cast to this enum must use these exact
        /// numbers to pick the intended endpoint.
        /// </summary>
        public enum ActionEnum
        {
            Get_MoreTags_ForTag = 1,
            Get_More_HashTags_For_HashTag = 5,

            Get_Tags_ForDescription = 2,
            Get_HashTags_ForDescription = 7,

            Rewrite_Description = 3,

            Get_TitleOptions = 4,
            Get_Description = 6,
        }

        /// <summary>
        /// Static, so one value is shared by every AIBrain instance and can be read without one.
        /// </summary>
        public static string TopicToGenerate { get; set; } = string.Empty;
        public static string Title { get; set; } = string.Empty;
        public static string Description { get; set; } = string.Empty;
        public static string Keywords { get; set; } = string.Empty;
        public static string Hashtags { get; set; } = string.Empty;

        /// <summary>
        /// Chooses the endpoint path from the action and awaits GetResponse with the input
        /// unchanged. A value cast from an int that matches no case reaches no call, so the result
        /// stays the empty string.
        /// </summary>
        public async Task<string> AskAI(ActionEnum action, string input)
        {
            string AIResponse = string.Empty;
            switch (action)
            {
                case ActionEnum.Get_MoreTags_ForTag:
                    //Generate More Tags -> for tag
                    AIResponse = await GetResponse(input, "tags/for-tag");
                    break;

                case ActionEnum.Get_More_HashTags_For_HashTag:
                    // Generate More Hashtags for Hashtag
                    AIResponse = await GetResponse(input, "hashtags/for-hashtag");
                    break;

                case ActionEnum.Get_Tags_ForDescription:
                    // Generate Tags for Description
                    AIResponse = await GetResponse(input, "tags/for-description");
                    break;

                case ActionEnum.Get_HashTags_ForDescription:
                    // Generate Hashtags for Descritpion
                    AIResponse = await GetResponse(input, "hashtags/for-description");
                    break;

                case ActionEnum.Get_Description:
                    // Generate Description using Title
                    AIResponse = await GetResponse(input, "description/write-description");
                    break;

                case ActionEnum.Rewrite_Description:
                    // Rewrite the description
                    AIResponse = await GetResponse(input, "description/rewrite");
                    break;

                case ActionEnum.Get_TitleOptions:
                    // Generate Title Options
                    AIResponse = await GetResponse(input, "title/write-more-titles");
                    break;
            }
            return AIResponse;
        }

        /// <summary>
        /// The endpoint path is appended to a fixed base URL, so GetResponse can also be called
        /// directly with any path. JToken.Parse throws if a success reply is not JSON, and the
        /// indexer yields null when the reply lacks a "Response" key. A 401 reply gives a fixed
        /// error text; any other failure status gives "Error - " followed by the response body.
        /// </summary>
        public async Task<string> GetResponse(string input, string apiEndPoint)
        {
            string URI = "https://service.example/api/" + apiEndPoint;

            var jsonModel = new
            {
                model = Globals.LanguageAI,
                prompt = input,
                email = Globals.UserEmail
            };

            string jsonString = JsonConvert.SerializeObject(jsonModel);

            // The body is sent as UTF-8 with a JSON content type.
            var HttpContent = new StringContent(jsonString, System.Text.Encoding.UTF8, "application/json");

            var response = await _client.PostAsync(URI, HttpContent);

            if (response.IsSuccessStatusCode)
            {
                string responseBody = await response.Content.ReadAsStringAsync();

                var responseBodyJSON = JToken.Parse(responseBody);

                return responseBodyJSON["Response"]?.ToString();
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return "Error: Unauthorize Request";
                }
                return "Error - " + await response.Content.ReadAsStringAsync();
            }
        }
    }
}
