/*
 * Tests the mod's settings file and the shared configuration provider. Some tests go through
 * ConfigurationHandling as the mod uses it. Others register identities that point at XML files in
 * a temporary folder, ask the provider for them and assert the error type it reports for missing,
 * malformed, unregistered or wrongly versioned files. XmlIo is also tested on its own for saving,
 * loading, schema checks and its older constructor.
 */
using System.IO;
using System.Runtime.Serialization;
using Evrilin.GtaV.Common;
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Job 1, the mod's settings file, and job 18, versioned XML settings.
    /// </summary>
    public class ConfigurationTests
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "VAutodrive.Tests.Provider");

        /// <summary>
        /// Minimal container holding only the Version member the provider compares.
        /// </summary>
        [DataContract]
        public class Container : IConfigurationContainer
        {
            [DataMember]
            public int Version { get; set; }
        }

        /// <summary>
        /// Its getter throws, so any attempt to serialise it fails and a test can check that the
        /// file saved earlier survives.
        /// </summary>
        [DataContract]
        public class Unserializable
        {
            [DataMember]
            public int Version { get => throw new System.InvalidOperationException(); set { } }
        }

        /// <summary>
        /// Identity handed to the provider: FullPath names its XML file, and Version is the version
        /// that file must carry.
        /// </summary>
        private class Identity : IModIdentity
        {
            public string AssemblyName { get; set; }
            public string FullPath { get; set; }
            public int Version { get; set; }
        }

        /// <summary>
        /// Deletes any file left by an earlier run and writes content only when some is given, so
        /// an empty string still writes an empty file; the identity is then registered with Version
        /// 2.
        /// </summary>
        private static Identity Registered(string name, string content = null)
        {
            Directory.CreateDirectory(Folder);
            var identity = new Identity { AssemblyName = name, FullPath = Path.Combine(Folder, name + ".xml"), Version = 2 };
            File.Delete(identity.FullPath);
            if (content != null) { File.WriteAllText(identity.FullPath, content); }
            ConfigurationProvider.CreateOrGetThisFor(identity);
            return identity;
        }

        private static ErrorType Load(Identity identity, out Container container)
        {
            // The provider instance is fetched through a separate ProviderOwn registration, which
            // each call registers again (deleting its own file), and is then asked for the given
            // identity's settings.
            container = ConfigurationProvider.CreateOrGetThisFor(Registered("ProviderOwn")).GetConfigurationNoMessagesFor<Container>(identity, out var error);
            return error;
        }

        [Fact]
        public void FirstStartWritesTheDefaultsAndReadsThemBack()
        {
            // Deleting the whole settings folder and forgetting the cached configuration makes the
            // start behave like a first start.
            var settingsFolder = Path.GetDirectoryName(ModHost.ConfigFile);
            if (Directory.Exists(settingsFolder)) { Directory.Delete(settingsFolder, true); }
            ModHost.ForgetConfiguration();

            ModHost.StartScripts();

            Assert.True(File.Exists(ModHost.ConfigFile));
            Assert.Equal(ErrorType.None, ConfigurationHandling.TypeOfError);
            // Reading the file back directly proves the defaults were written to disk and are not
            // only held in memory.
            var saved = new XmlIo(ModHost.ConfigFile).Load<ConfigurationContainer>();
            Assert.Equal("ig_lamardavis", saved.DriverModel);
            Assert.Equal(1, saved.Version);
            Assert.Equal(14, saved.Keys.Count);
        }

        [Fact]
        public void MalformedSettingsFileIsReplacedByTheDefaults()
        {
            ModHost.Start(configuration => configuration.DriverModel = "s_m_y_cop_01");
            // An unclosed root element leaves the file unreadable as XML; forgetting the cached
            // configuration forces the next access to read it.
            File.WriteAllText(ModHost.ConfigFile, "<ConfigurationContainer>");
            ModHost.ForgetConfiguration();

            Assert.Equal("ig_lamardavis", ConfigurationHandling.Configuration.DriverModel);
            Assert.Equal("ig_lamardavis", new XmlIo(ModHost.ConfigFile).Load<ConfigurationContainer>().DriverModel);
        }

        [Fact]
        public void SettingsThatCannotBeReadBackAreReportedWithoutEndlessRetries()
        {
            ModHost.Start();
            ConfigurationProvider.ClearDictionary();
            // After clearing the provider, VAutodrive is registered with a file that is never
            // written, so reading it fails with FileNotFound.
            ConfigurationProvider.CreateOrGetThisFor(new Identity { AssemblyName = "VAutodrive", FullPath = Path.Combine(Folder, "Unwritten.xml"), Version = 1 });
            ModHost.ForgetConfiguration();
            ConfigurationContainer configuration = null;

            var output = ModHost.Capture(() => configuration = ConfigurationHandling.Configuration);
            // Clearing again removes this registration so later tests do not inherit it.
            ConfigurationProvider.ClearDictionary();
            ModHost.ForgetConfiguration();

            Assert.Null(configuration);
            Assert.Equal(ErrorType.FileNotFound, ConfigurationHandling.TypeOfError);
            // The whole output must be exactly one subtitle line, so retrying would print more and
            // fail the assertion.
            Assert.Equal("subtitle: ~r~Configuration could not be read. Please read the troubleshooting section in the guide.~w~" + System.Environment.NewLine, output);
        }

        [Fact]
        public void AFailedSaveKeepsTheFileSavedBefore()
        {
            var io = new XmlIo(Registered("ProviderKept").FullPath);
            io.Save(new Container { Version = 2 });

            // The failing save must leave the version 2 file intact, as the following load shows.
            Assert.ThrowsAny<System.Exception>(() => io.Save(new Unserializable()));
            Assert.Equal(2, io.Load<Container>().Version);
        }

        [Fact]
        public void SettingsOfAnotherVersionAreRefused()
        {
            var identity = Registered("ProviderVersion");
            // The file carries version 1, while the identity expects 2.
            ConfigurationProvider.SaveConfig(new Container { Version = 1 }, identity.FullPath);

            Assert.Equal(ErrorType.WrongVersion, Load(identity, out var container));
            Assert.Null(container);
        }

        [Fact]
        public void MissingAndUnregisteredFilesGiveTheirErrors()
        {
            Assert.Equal(ErrorType.FileNotFound, Load(Registered("ProviderMissing"), out _));
            // An identity never registered gives KeyNotFound, unlike a registered one whose file
            // is missing.
            Assert.Equal(ErrorType.KeyNotFound, Load(new Identity { AssemblyName = "ProviderUnknown" }, out _));
        }

        [Fact]
        public void MalformedFilesGiveTheirErrors()
        {
            Assert.Equal(ErrorType.XmlException, Load(Registered("ProviderEmpty", string.Empty), out _));
            // An empty file is not XML at all, while a well-formed document with a foreign root
            // and namespace fails only at deserialisation.
            Assert.Equal(ErrorType.SerializationException, Load(Registered("ProviderOther", "<Other xmlns=\"urn:x\"/>"), out _));
        }

        [Fact]
        public void SchemaValidationTellsValidFromInvalidFiles()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "schema.xsd"),
                "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"a\" type=\"xs:int\"/></xs:schema>");
            File.WriteAllText(Path.Combine(Folder, "valid.xml"), "<a>1</a>");
            File.WriteAllText(Path.Combine(Folder, "invalid.xml"), "<a>x</a>");

            // The schema is named without a folder and sits beside both XML files; "x" is not an
            // int, so only the first file validates.
            Assert.True(new XmlIo(Path.Combine(Folder, "valid.xml")).FileIsValidWith("schema.xsd"));
            Assert.False(new XmlIo(Path.Combine(Folder, "invalid.xml")).FileIsValidWith("schema.xsd"));
        }

#pragma warning disable CS0618
        /// <summary>
        /// CS0618 is silenced because this test uses the obsolete folder-and-name constructor.
        /// </summary>
        [Fact]
        public void OldConstructorChecksFolderAndName()
        {
            Directory.CreateDirectory(Folder);

            Assert.Throws<DirectoryNotFoundException>(() => new XmlIo(Path.Combine(Folder, "missing"), "a.xml"));
            Assert.Throws<System.ArgumentException>(() => new XmlIo(Folder, "a.txt"));
            // The trailing backslash is stripped from the stored folder.
            var io = new XmlIo(Folder + @"\", "a.xml");
            Assert.Equal(Folder, io.Filepath);
            Assert.Equal("a.xml", io.Filename);
        }
#pragma warning restore CS0618
    }
}
