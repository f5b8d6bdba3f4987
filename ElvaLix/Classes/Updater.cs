/*
 * Checks a JSON update manifest, downloads the update archive with progress reports, then extracts
 * and starts the installer and quits the app. The calls depend on order: IsUpdateAvailable sets
 * Info only when it returns "download", DownloadUpdate needs Info and records the file path, and
 * InstallUpdate needs that path. Progress is kept in a static value and a static event, so every
 * Updater instance shares it. Helper methods create, read and delete small files in the user's
 * application-data folder under the company and app-version subfolders.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Net.Http.Headers;

namespace ElvaLix.Classes
{
    public class Updater
    {
        private string UpdateUrl { get; set; }
        private string DownloadedFile { get; set; }
        /// <summary>
        /// Set from the second line of the license file by GetExistingLicense.
        /// </summary>
        private string ExistingVarient { get; set; }
        public bool ReadyToInstall { get; set; }
        public UpdateInfo Info { get; set; }

        /// <summary>
        /// Static, so a later download overwrites progress left from an earlier one.
        /// </summary>
        public static double ProgressPercent { get; set; } = 0;
        public static event ProgressChangedHandler ProgressChanged;
        public delegate void ProgressChangedHandler(double progress);


        public string NewVersion { get; set; }
        HttpClient _client = Globals.Client;

        public Updater(string updateUrl)
        {
            this.UpdateUrl = updateUrl;
            this.ReadyToInstall = false;
        }

        /// <summary>
        /// Blocks on .Result for both the request and the body. It returns "download" when no
        /// license is found and the manifest version is higher, "install" whenever a non-empty
        /// license key exists, the empty string otherwise, and the exception message on any
        /// failure, including a bad version number or an unreadable license file.
        /// </summary>
        public string IsUpdateAvailable()
        {
            try
            {
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, UpdateUrl);

                // Send the GET request and get the HTTP response message
                HttpResponseMessage response = _client.SendAsync(requestMessage).Result;

                if (response.IsSuccessStatusCode)
                {
                    string responseBody = response.Content.ReadAsStringAsync().Result;

                    UpdateInfo updateInfo = JsonConvert.DeserializeObject<UpdateInfo>(responseBody);

                    this.NewVersion = updateInfo.Version;

                    // Versions are compared as numbers parsed with the invariant culture, so "2.1"
                    // against a current "2.0" gives 2.1 > 2.0 and the download path.
                    double currentVersion = double.Parse(Globals.VERSION_STRING, CultureInfo.InvariantCulture);

                    string existingLicense = GetExistingLicense();

                    if (string.IsNullOrEmpty(existingLicense))
                    {
                        if (double.Parse(updateInfo.Version, CultureInfo.InvariantCulture) > currentVersion)
                        {
                            this.Info = updateInfo;
                            return "download";
                        }
                    }
                    else
                    {
                        // This branch makes no version comparison and leaves Info unset.
                        return "install";
                    }
                }
                return string.Empty;
            }
            catch (Exception exp)
            {
                return exp.Message;
            }
        }

        /// <summary>
        /// The file's first line is returned as the key and its second line is stored in
        /// ExistingVarient; lines are split on "\n" only. A missing or empty file returns the empty
        /// string.
        /// </summary>
        private string GetExistingLicense()
        {
            string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // Construct the full path to the file within the configDirectoryName folder
            string license = Path.Combine(appDataFolderPath, Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, "peldara6.dat");

            if (File.Exists(license))
            {
                string fileContents = File.ReadAllText(license);

                if (!string.IsNullOrEmpty(fileContents))
                {
                    string existingKey = fileContents.Split("\n")[0];
                    this.ExistingVarient = fileContents.Split("\n")[1];
                    return existingKey;
                }
                else return string.Empty;
            }
            else return string.Empty;
        }

        /// <summary>
        /// Writes the version and the download path as two lines to a file named after the app
        /// version, creating the folder first if needed. It returns true unless an exception is
        /// thrown.
        /// </summary>
        public bool CreateVersionFile(string version, string downloadFilePath)
        {
            string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // Construct the full path to the file within the configDirectoryName folder
            string versionFilePath = Path.Combine(appDataFolderPath, Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, Globals.APP_NAME_WITH_VERSION + ".dat");
            string updatedFileContents = version + "\n" + downloadFilePath;

            // Create directory if necessry
            var directory = Path.GetDirectoryName(versionFilePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(versionFilePath, updatedFileContents);
            return true;
        }

        /// <summary>
        /// Returns true whether or not the file existed.
        /// </summary>
        public bool DeleteVersionFile()
        {
            string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string versionFilePath = Path.Combine(appDataFolderPath, Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, Globals.APP_NAME_WITH_VERSION + ".dat");

            if (File.Exists(versionFilePath))
            {
                File.Delete(versionFilePath);
            }
            return true;
        }

        /// <summary>
        /// Removes the extracted installer and the archive if present; any exception, including
        /// access denied, returns false instead of throwing.
        /// </summary>
        public bool DeleteDownloadedFiles()
        {
            try
            {
                string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                string downloadedFilePath = Path.Combine(appDataFolderPath, Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, "peldara.exe");

                string downloadedZIPFilePath = Path.Combine(appDataFolderPath, Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, "peldara.zip");

                if (File.Exists(downloadedFilePath))
                {
                    File.Delete(downloadedFilePath);
                }
                if (File.Exists(downloadedZIPFilePath))
                {
                    File.Delete(downloadedZIPFilePath);
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Streams the body in 8 KB chunks straight to the file rather than buffering it. A
        /// non-success status throws from EnsureSuccessStatusCode before the file is created.
        /// ReadyToInstall is false from the start until the stream ends.
        /// </summary>
        public async Task DownloadUpdate(string filePath)
        {
            ReadyToInstall = false;
            string downloadUrl = Info.DownloadURL;

            using (HttpResponseMessage response = await _client.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                // Null when the server sends no Content-Length.
                long? totalBytes = response.Content.Headers.ContentLength;
                DownloadedFile = filePath;

                using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                {
                    long totalRead = 0L;
                    byte[] buffer = new byte[8192];
                    bool isMoreToRead = true;
                    do
                    {
                        int read = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                        if (read == 0)
                        {
                            isMoreToRead = false;
                            DownloadFinished();
                        }
                        else
                        {
                            await fileStream.WriteAsync(buffer, 0, read);
                            totalRead += read;

                            // With a known length, reading 8192 of 32768 bytes gives 8192 / 32768
                            // × 100 = 25. When the length is unknown, the result is null and no
                            // event is raised.
                            double? progress = totalRead * 1d / totalBytes * 100;
                            if (progress.HasValue)
                            {
                                ProgressChanged?.Invoke(progress.Value);
                            }
                            ProgressPercent = Convert.ToDouble(progress);
                        }
                    } while (isMoreToRead);
                }
            }
        }

        private void DownloadFinished()
        {
            ReadyToInstall = true;
        }

        /// <summary>
        /// Extracts the archive beside itself unless the installer already exists there, then
        /// starts the installer through the shell. It deletes the downloaded files without checking
        /// the result and quits the app, so any code after this call does not get to run.
        /// </summary>
        public void InstallUpdate()
        {
            string downloadFolder = Path.GetDirectoryName(DownloadedFile);

            if (!File.Exists(Path.Combine(downloadFolder, "peldara.exe")))
            {
                // The installer a previous update started may still be there; the new one replaces it.
                ZipFile.ExtractToDirectory(DownloadedFile, downloadFolder, true);
            }
            ReadyToInstall = false;

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(downloadFolder, "PeldaRa.exe"),
                UseShellExecute = true
            };
            Process installer = new Process { StartInfo = startInfo };
            installer.Start();

            DeleteDownloadedFiles();
            Microsoft.Maui.Controls.Application.Current.Quit();
        }

        /// <summary>
        /// Shape of the manifest JSON. Newtonsoft matches property names without regard to case by
        /// default.
        /// </summary>
        public class UpdateInfo
        {
            public string Name { get; set; }
            public string Version { get; set; }
            public string DownloadURL { get; set; }
            public string MacDownloadURL { get; set; }
        }
    }
}
