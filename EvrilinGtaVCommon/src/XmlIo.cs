/*
 * Reads, writes and schema-validates one XML file whose full path is fixed at construction. Load
 * and Save use DataContractSerializer. Save writes a temporary file first and then moves it over
 * the target. One static lock is shared by every instance, so at most one of these calls runs at a
 * time across all XmlIo objects. The static validity flag is therefore touched by only one
 * validation at a time.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Evrilin.GtaV.Common
{
    public class XmlIo
    {
        private static readonly object SyncLock = new object();
        /// <summary>
        /// Static and shared by all instances. It is reset at the start of FileIsValidWith and
        /// cleared by the validation handler.
        /// </summary>
        private static bool fileIsValid = true;

        private readonly string _fullFilename;
        private string _filename;
        private string _filepath;

        public event ValidationEventHandler ValidationEvent;

        /// <summary>
        /// A relative path is resolved against the process's current directory. With this
        /// constructor, Filename and Filepath stay null.
        /// </summary>
        public XmlIo(string fullOrRelativePath)
        {
            _fullFilename = Path.GetFullPath(fullOrRelativePath);
        }

        /// <summary>
        /// The directory must already exist, or DirectoryNotFoundException is thrown. The filename
        /// must be non-empty and end in ".xml", and that check is case-sensitive.
        /// </summary>
        [Obsolete("Dieser Konstruktor existiert nur noch für die Abwärtskompatibilität.")]
        public XmlIo(string filepath, string filename)
        {
            Filepath = ValidateFilepath(filepath);
            Filename = ValidateFilename(filename);

            // The untrimmed filepath is used here. Path.Combine gives the same result with or
            // without a trailing backslash.
            _fullFilename = Path.Combine(filepath, filename);
        }

        public string Filename
        {
            get
            {
                lock (SyncLock)
                {
                    return _filename;
                }
            }
            private set
            {
                lock (SyncLock)
                {
                    _filename = value;
                }
            }
        }

        public string Filepath
        {
            get
            {
                lock (SyncLock)
                {
                    return _filepath;
                }
            }
            private set
            {
                lock (SyncLock)
                {
                    _filepath = value;
                }
            }
        }

        /// <summary>
        /// The schema file is looked up in the XML file's own directory. The reader walks the whole
        /// document, and any validation event (warning or error) makes the method return false. A
        /// missing XML or schema file throws instead of returning false.
        /// </summary>
        public bool FileIsValidWith(string validationSchemaFilename)
        {
            lock (SyncLock)
            {
                // The flag must be reset first, because an earlier failed validation would
                // otherwise leave it false.
                fileIsValid = true;

                var fileReadPermission = new FileIOPermission(FileIOPermissionAccess.Read, _fullFilename);
                fileReadPermission.Assert();

                var readerSettings = new XmlReaderSettings();
                readerSettings.Schemas.Add(null,
                    Path.Combine(Path.GetDirectoryName(_fullFilename), validationSchemaFilename));
                readerSettings.ValidationType = ValidationType.Schema;
                readerSettings.ValidationEventHandler += XmlValidationEventHandler;

                var xmlReader = XmlReader.Create(_fullFilename, readerSettings);
                try
                {
                    while (xmlReader.Read()) ;
                }
                finally
                {
                    xmlReader.Close();
                }

                readerSettings.CloseInput = true;

                return fileIsValid;
            }
        }

        /// <summary>
        /// Deserializes the whole file as T. A SerializationException is rethrown as a new
        /// SerializationException with the same message and the original as the inner exception.
        /// The stream is closed on that path and on success.
        /// </summary>
        public T Load<T>()
        {
            lock (SyncLock)
            {
                var fileReadPermission = new FileIOPermission(FileIOPermissionAccess.Read, _fullFilename);
                fileReadPermission.Assert();

                var fileStream = new FileStream(_fullFilename, FileMode.Open, FileAccess.Read);
                var xmlReader = XmlDictionaryReader.CreateTextReader(fileStream, new XmlDictionaryReaderQuotas());
                var dataContractSerializer = new DataContractSerializer(typeof(T));
                object loadedObject = null;

                try
                {
                    loadedObject = dataContractSerializer.ReadObject(xmlReader);
                }
                catch (SerializationException ex)
                {
                    fileStream.Close();
                    throw new SerializationException(ex.Message, ex);
                }

                fileStream.Close();
                return (T)loadedObject;
            }
        }


        /// <summary>
        /// The contract comes from businessObject's runtime type, not from T, so a derived object
        /// is written with its own members. A null businessObject throws at GetType.
        /// </summary>
        public void Save<T>(T businessObject)
        {
            lock (SyncLock)
            {
                var fileWritePermission = new FileIOPermission(FileIOPermissionAccess.Write, _fullFilename);
                fileWritePermission.Assert();

                // Creates the target directory if it is missing, so a first Save into a new folder
                // works.
                if (!IsValidPath(Path.GetDirectoryName(_fullFilename)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_fullFilename));
                }

                // The new file is written beside the old one first, so a failed write leaves the
                // old file in place.
                var newFilename = _fullFilename + ".tmp";
                var xmlWriter = new XmlTextWriter(newFilename, Encoding.UTF8) { Formatting = Formatting.Indented };
                try
                {
                    var dataContractSerializer = new DataContractSerializer(businessObject.GetType());
                    dataContractSerializer.WriteObject(xmlWriter, businessObject);
                }
                finally
                {
                    xmlWriter.Close();
                }

                // File.Move fails if the destination exists, so the old file is removed first.
                if (File.Exists(_fullFilename))
                {
                    File.Delete(_fullFilename);
                }
                File.Move(newFilename, _fullFilename);
            }
        }


        private static bool IsValidEntry(string entry)
        {
            return !string.IsNullOrEmpty(entry);
        }

        private static bool IsValidFullFilename(string fullFilename)
        {
            return !string.IsNullOrEmpty(fullFilename) && Directory.Exists(Path.GetDirectoryName(fullFilename));
        }

        /// <summary>
        /// Only checks existence. A null or empty path returns false.
        /// </summary>
        private static bool IsValidPath(string path)
        {
            return Directory.Exists(path);
        }

        private string ValidateFilename(string filename)
        {
            if (!IsValidEntry(filename))
            {
                throw new ArgumentException();
            }
            if (!filename.EndsWith(".xml"))
            {
                throw new ArgumentException("Filename-extension is either missing or wrong. It must be .xml");
            }

            Filename = filename;

            return filename;
        }

        private string ValidateFilepath(string filepath)
        {

            if (!IsValidPath(filepath))
            {
                throw new DirectoryNotFoundException();
            }

            // Strips one trailing backslash, so "C:\mods\" becomes "C:\mods".
            if (filepath.EndsWith(@"\"))
            {
                filepath = filepath.Substring(0, filepath.Length - 1);
            }

            Filepath = filepath;

            return filepath;
        }

        /// <summary>
        /// Marks the current validation as failed and forwards the event to subscribers, with this
        /// XmlIo as the sender.
        /// </summary>
        private void XmlValidationEventHandler(object sender, ValidationEventArgs e)
        {
            fileIsValid = false;

            if (ValidationEvent != null)
            {
                ValidationEvent.Invoke(this, e);
            }
        }

    }
}
