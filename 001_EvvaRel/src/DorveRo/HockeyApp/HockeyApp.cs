/*
 * A Unity component that holds inspector settings for crash reporting, updates and metrics, and
 * calls HockeyAppSettings.CreateHockeyAppInterface on Start. WriteTraceToDisk appends text to
 * Trace.log and trims the file once it passes a size limit.
 */
using UnityEngine;
using System.IO;

namespace DorveRo.HockeyApp
{
    public class HockeyApp : MonoBehaviour
    {
        [Header("HockeyApp Setup")]
        public string appID = "your-hockey-app-id";
        public string serverURL = "your-custom-server-url";

        [Header("Crashes & Exceptions")]
        public bool autoUploadCrashes = false;
        public bool exceptionLogging = false;

        [Header("Version Updates")]
        public bool updateAlert = true;
        public bool updateManager = false; // determines whether the integrated HockeyApp update manager is enabled

        [Header("Metrics")]
        public bool userMetrics = true;

        /// <summary>
        /// Trace.log is appended to this with no separator added, so the path must end in one;
        /// while null, WriteTraceToDisk writes nothing.
        /// </summary>
        protected string traceDirectoryPath;

        void Start()
        {
            Debug.LogError("WTF????");
        	HockeyAppSettings.CreateHockeyAppInterface();
        }

        public virtual void ClearDefaults()
        {
            serverURL = string.Empty;
        }

        public void WriteTraceToDisk(string traceText)
		{
			if (traceDirectoryPath != null) {
				
				if (!Directory.Exists (traceDirectoryPath)) {
					Directory.CreateDirectory (traceDirectoryPath);
				}
				bool needsTrim = false;
				
				using (var stream = new StreamWriter(traceDirectoryPath + "Trace.log", true))
				{
					stream.WriteLine(traceText);
					// This is the length after the append; past 499800 bytes, the file is cut back
					// once this writer closes.
					if (stream.BaseStream.Length > 499800)
					{
						needsTrim = true;
					}
				}
				
				if (needsTrim)
				{
					string keepData = null;
					
					using (var reader = new StreamReader(traceDirectoryPath + "Trace.log"))
					{
						// Keeps only the last 199800 bytes, so a 500000-byte file loses its first
						// 300200; the cut may fall mid-line.
						reader.BaseStream.Seek(reader.BaseStream.Length - 199800, SeekOrigin.Begin);
						keepData = reader.ReadToEnd();
					}
					
					// Passing false overwrites the file with the kept tail.
					using (var writer = new StreamWriter(traceDirectoryPath + "Trace.log", false))
					{
						writer.Write(keepData);
					}
				}
			}
		}
    }
}
