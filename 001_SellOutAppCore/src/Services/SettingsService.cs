/*
 * Loads a JSON settings file from the local application-data folder into a JObject exposed as
 * Properties. The constructor calls ReadFile at once. ReadFile asks the local file service to copy
 * the file from resources, then reads and parses it. A missing or unparseable file yields an empty
 * JObject, unless the file is mandatory, in which case the parse exception escapes the
 * constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SellOutApp.Core.Services.Interfaces;
using System;
using System.IO.Abstractions;

namespace SellOutApp.Core.Services
{
    public class SettingsService : ISettingsService
    {
        readonly string fileName;
        JObject properties;
        readonly bool isFileMandatory;
        readonly ILocalFileService localFileService;
        readonly IFileSystem fileSystem;

        public SettingsService(ILocalFileService localFileService, IFileSystem fileSystem, string fileName, bool isFileMandatory = false)
        {
            this.localFileService = localFileService;
            this.fileSystem = fileSystem;
            this.fileName = fileName;
            this.isFileMandatory = isFileMandatory;
            ReadFile();
        }
        
        public void ReadFile()
        {
            var settings = GetContentFromLocalStorage();

            try
            {
                Properties = JObject.Parse(settings);
            }
            catch (Exception)
            {
                Properties = new JObject();
                if (isFileMandatory)
                {
                    // Properties has already been set to an empty object when this rethrow
                    // happens.
                    throw;
                }
            }
        }

        string GetContentFromLocalStorage()
        {
            try
            {
                var filePath = fileSystem.Path.Combine(LocalStorage, fileName);

                localFileService.CopyFileFromResources(fileName);

                // An absent file gives null; JObject.Parse(null) then throws, which sends ReadFile
                // into its empty-object or rethrow path.
                return fileSystem.File.Exists(filePath) ? fileSystem.File.ReadAllText(filePath) : null;
            }
            catch (Exception)
            {
                // Copy and read failures are swallowed here, so only the parse step decides
                // whether a mandatory file counts as missing.
                return null;
            }
        }

        public JObject Properties
        {
            get
            {
                if (properties is null)
                {
                    throw new InvalidOperationException($"Please initialize the {nameof(SettingsService)} before making method calls.");
                }

                return properties;
            }

            set => properties = value;
        }

        /// <summary>
        /// The file name is combined with the platform's local application-data folder.
        /// </summary>
        static string LocalStorage => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }
}
