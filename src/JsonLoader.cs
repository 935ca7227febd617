/*
 * Loads translation dictionaries from every .json file in a TordaVio-translation folder under the
 * BepInEx config directory and passes each one to BrivovelTranslator under the file's base name.
 * loadJson runs the load first, which creates the folder when it is absent, and then records the
 * folder path in defaultPath. Three methods build the same path separately, so they agree only
 * while the folder name literal matches in each of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using LitJson;
using UnityEngine;

namespace TordaVio
{
    public class JsonLoader
    {

        /// <summary>
        /// Empty until loadJson or createDefaultPath runs; after that it holds the config folder
        /// joined with "TordaVio-translation/", trailing slash included.
        /// </summary>
        public string defaultPath = string.Empty;

        public void loadJson()
        {
            LoadTranslations();
            
            justDefaultPath();
        }

        public void justDefaultPath()
        {
            string ConfigPath = BepInEx.Paths.ConfigPath;
            string FullPath   = Path.Combine(ConfigPath, "TordaVio-translation/");
            defaultPath = FullPath;
        }
        
        public void createDefaultPath()
        {
            string ConfigPath = BepInEx.Paths.ConfigPath;
            string FullPath   = Path.Combine(ConfigPath, "TordaVio-translation/");
            
            if(!Directory.Exists(FullPath))
            {
                CreateFolder(FullPath);
            }
            else
            {
                Debug.Log("TordaVio: Folder already exists: " + FullPath);
            }          
            
            defaultPath = FullPath;
        }
        
        /// <summary>
        /// folderName only appears in the log message, because the search always covers the one
        /// translation folder. extension is a GetFiles search pattern such as "*.json" and is
        /// matched in that folder only, not in its subfolders.
        /// </summary>
        private string[] jsonFilePath(string folderName, string extension)
        {   
            string ConfigPath = BepInEx.Paths.ConfigPath;
            string FullPath   = Path.Combine(ConfigPath, "TordaVio-translation/");

            if (!Directory.Exists(FullPath))
            {
                CreateFolder(FullPath);
            }
            else Debug.Log($"TordaVio: Folder already exists: {FullPath}");
            string[] JsonFilesPaths = Directory.GetFiles(FullPath, extension);
            Debug.Log($"TordaVio:{folderName} Json Files Found: {JsonFilesPaths.Length}");

            return JsonFilesPaths;
        }

        /// <summary>
        /// Errors are only logged, so the caller goes on to list the folder whether or not creation
        /// succeeded.
        /// </summary>
        private static void CreateFolder(string path)
        {
            try
            {               
                // Create the folder
                Directory.CreateDirectory(path);                
                Debug.Log("TordaVio: Folder created successfully.");
            }
            catch (Exception e)
            {
                Debug.Log("TordaVio: Error creating folder: " + e.Message);
            }
        }
        
        private void LoadTranslations()         //Translation Objects
        {
            int loadedObjectsAmount = 0;
            var JsonFilesPaths = jsonFilePath("Translation", "*.json");
            foreach (var jsonFilePath in JsonFilesPaths)
            {
                // The file name without its extension becomes the language key, e.g.
                // "English.json" is stored as "English", which is the name TranslationPatches asks
                // for.
                string slovnikName = Path.GetFileNameWithoutExtension(jsonFilePath);
                string data = File.ReadAllText(jsonFilePath);
                Dictionary<string, string> slovnik = new Dictionary<string, string>();
                // Every value is stored through ToString, so nested objects or numbers end up as
                // their string form. A file that is not a JSON object is skipped as failed.
                try
                {
                    JsonData loadedJson = JsonMapper.ToObject(data);
                    foreach (string key in loadedJson.Keys)
                    {
                        slovnik[key] = loadedJson[key].ToString();
                    }
                }
                catch (Exception)
                {
                    slovnik = null;
                }
                
                // Only files that parsed as a JSON object count toward loadedObjectsAmount; a
                // failed file is logged by its path and left out.
                if (slovnik != null)
                {    
                    BrivovelTranslator.translations.Add(slovnikName, slovnik);
                    Debug.Log($"TordaVio: Json Files Language: {slovnikName}");
                    loadedObjectsAmount++;
                }
                else
                {
                    Debug.LogError("TordaVio: Loading FAILED file: " + jsonFilePath);
                }
            }            
            Debug.Log("TordaVio: Translation JsonFiles Loaded: " + loadedObjectsAmount);
        }
    }

}
