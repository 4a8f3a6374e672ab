/*
 * Builds transfer files and can upload one over SFTP: getnerateTTUM writes fixed-width
 * debit/credit lines to temp files, createTtum serializes rows as an XML temp file, and sftp sends
 * any local file to a server. The methods share no state, and the paths returned by the first two
 * can be passed to sftp as localFilePath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using Newtonsoft.Json.Serialization;
using System.Text;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System.Net.Mail;
using System.DirectoryServices;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Auth;
using Google.Apis.PlayIntegrity.v1;
using ExcelDataReader;
using Renci.SshNet;
using System.ServiceModel;

namespace LMSBankApi.Services
{
    public partial class CommanCls
    {
        /// <summary>
        /// Returns one path per written file, or an empty list for empty input. A file is flushed
        /// every 9500 records and after the last record, so 20000 records give files of 9500, 9500
        /// and 1000 lines.
        /// </summary>
        public static List<string> getnerateTTUM(List<dynamic> apiParams)
        {
            List<string> pathList = new List<string>();
            int numberOfTransactionsPerFile = 9500; // Set this value to control the number of transactions per file

            StringBuilder boobuff = new StringBuilder();
            // Month abbreviation plus four-digit year, stamped into both legs of every line.
            string monthYear = DateTime.Now.ToString("MMMyyyy");

            int i = 0;
            foreach (var record in apiParams)
            {
                i++;
                // The path is rebuilt for each record but only used on a flush, so a file's name
                // carries the counter of its last record. This keeps names distinct when several
                // files are written in the same second.
                var path = Path.Combine(Path.GetTempPath(), "pathTTUMCLMS" + DateTime.Now.ToString("yyyyMMddHHmmsss" + i));
                {
                    // Each record becomes one line holding a debit leg and then a credit leg for
                    // the same SweepAmount. Fields are padded to fixed widths, and the amount is
                    // right-aligned in 17 characters.
                    boobuff.Append(Convert.ToString(record.debitAcctNo).PadRight(16) + "INR" + "183".PadRight(8) + "D"
                        + Convert.ToString(record.debitAcctNo).PadRight(16) + Convert.ToString(record.SweepAmount).PadLeft(17)
                        + "CLMS Trans".PadRight(35) + monthYear + Convert.ToString(record.debitAcctNo).PadRight(68) + "INR"
                        + Convert.ToString(record.creditAcctNo).PadRight(16) + "INR" + "183".PadRight(8) + "C"
                        + Convert.ToString(record.creditAcctNo).PadRight(16) + Convert.ToString(record.SweepAmount).PadLeft(17)
                        + "CLMS Trans".PadRight(35) + monthYear + Convert.ToString(record.creditAcctNo).PadRight(68) + "INR"
                        + Environment.NewLine);
                    // The second test flushes the final partial batch, which would otherwise be
                    // lost.
                    if (i % numberOfTransactionsPerFile == 0 || i == apiParams.Count())
                    {
                        File.WriteAllText(path, boobuff.ToString());
                        pathList.Add(path);
                        // A fresh builder keeps lines from the previous file out of the next one.
                        boobuff = new StringBuilder();
                    }
                }
            }

            return pathList;
        }

        /// <summary>
        /// Writes the rows as an XML BulkUploadTtum array to a new file with the given extension in
        /// the temp folder and returns its full path.
        /// </summary>
        public static string createTtum(List<BulkUploadTtum> lstbulkUploadTtum, string fileExtension)
        {
            string fullFilePath = Path.Combine(Path.GetTempPath(), "BulkTtum" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExtension);
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(BulkUploadTtum[]));
            using (StreamWriter writer = new StreamWriter(fullFilePath))
            {
                serializer.Serialize(writer, lstbulkUploadTtum.ToArray());
            }
            return fullFilePath;
        }

        /// <summary>
        /// Uploads one local file over SFTP into remoteDirectory (the login folder when empty),
        /// keeping its file name.
        /// </summary>
        public static void sftp(string host, string userName, string password, string localFilePath, string remoteDirectory)
        {
            using (SftpClient client = new SftpClient(host, userName, password))
            {
                client.Connect();
                // A null or empty directory leaves the upload in the login folder.
                if (!string.IsNullOrEmpty(remoteDirectory))
                {
                    client.ChangeDirectory(remoteDirectory);
                }
                using (FileStream fileStream = File.OpenRead(localFilePath))
                {
                    client.UploadFile(fileStream, Path.GetFileName(localFilePath));
                }
                client.Disconnect();
            }
        }
    }
}
