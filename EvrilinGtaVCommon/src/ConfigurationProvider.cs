using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using GTA;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Singleton that maps each assembly name to its settings file path and loads and checks
    /// versioned XML settings.
    /// </summary>
    public sealed class ConfigurationProvider
    {
        private static ConfigurationProvider instance;
        private static readonly object SyncLock = new object();
        private static readonly Dictionary<string, string> PathValuesForAssemblies = new Dictionary<string, string>();
        
        private ConfigurationProvider()
        {
            
        }

        /// <summary>
        /// Queries for the Singleton <see cref="ConfigurationProvider"/>.
        /// Call this when your assembly has started loading / OnInitialize.
        /// </summary>
        /// <param name="assemblyData">An interface with information about your assembly.
        /// <para>Should be your Main class.</para>
        /// </param>
        /// <returns>Your configuration container for further loading.</returns>
        public static ConfigurationProvider CreateOrGetThisFor(IModIdentity assemblyData)
        {
            lock (SyncLock)
            {
                if (instance == null)
                {
                    instance = new ConfigurationProvider();
                }
                // Only the first path registered for an assembly name is kept, and later calls
                // with a different path are ignored.
                AddFullPathForAssemblyIfNotAlreadySet(assemblyData.AssemblyName, assemblyData.FullPath);
                return instance;
            }
        }

        /// <summary>
        /// Saves the given config at the passed path to disk.
        /// <para>ATTENTION: Will consume your data! When you need the data again, call one
        /// of <code>GetConfigurationFor</code>, which create a new instance of your data.</para>
        /// </summary>
        /// <typeparam name="T">The type of your inherited XML container class from <see cref="IConfigurationContainer"/>.</typeparam>
        /// <param name="config">Your configuration container.</param>
        /// <param name="fullPath">The absolute path to the file.</param>
        /// <exception cref="ArgumentNullException">Thrown when your path is null.</exception>
        /// <exception cref="ArgumentException">Thrown when your file cannot be accessed because of a wrong
        /// string or if the file is occupied by another process.</exception>
        /// <exception cref="InvalidOperationException">Throws when the serializer is null (shouldn't).</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown if you cannot access the file because of a lack of rights.</exception>
        /// <exception cref="Exception">Base <see cref="Exception"/> containing further information.</exception>
        public static void SaveConfig<T>(T config, String fullPath) where T : IConfigurationContainer
        {
            // Saving does not take the lock and does not use the registered path. The caller gives
            // the full path.
            new XmlIo(fullPath).Save(config);
        }

        /// <summary>
        /// Loads the configuration file with no error messages at initializing.
        /// 
        /// Should you want the game user to be informed about errors while loading you should use
        /// <see cref="GetConfigurationFor{T}"/>.
        /// </summary>
        /// <typeparam name="T">Your data class inheriting from <see cref="IConfigurationContainer"/>.
        /// It also must provide a parameterless constructor so GTA V can deserialize your passed in data.</typeparam>
        /// <returns>An instance on the time this method was called or null if an error occured. To learn what
        /// went wrong query <paramref name="typeOfError"/>.</returns>
        public T GetConfigurationNoMessagesFor<T>(IModIdentity assemblyData, out ErrorType typeOfError) where T : class, IConfigurationContainer
        {
            return GetConfigurationFor<T>(assemblyData, out typeOfError, true);
        }
        
        /// <summary>
        /// Loads the configuration file with error messages at initializing if they should occur.
        /// </summary>
        /// <typeparam name="T">Your data class inheriting from <see cref="IConfigurationContainer"/>.
        /// It also must provide a parameterless constructor so GTA V can deserialize your passed in data.</typeparam>
        /// <param name="assemblyData">An interface describing your assembly with your prior provided path.</param>
        /// <param name="typeOfError">Supply your current valid output LoadingError parameter to be informed about bad things.</param>
        /// <param name="supressInGameMessage">True to show no in-game message when an error occurs.</param>
        /// <returns>An instance on the time this method was called or null if an error occured. To learn what
        /// went wrong query <paramref name="typeOfError"/>.</returns>
        public T GetConfigurationFor<T>(IModIdentity assemblyData, out ErrorType typeOfError, bool supressInGameMessage = false)
            where T : class, IConfigurationContainer
        {
            lock (SyncLock)
            {
                typeOfError = ErrorType.Undefined;
                T concreteInstance;
                try
                {
                    // Throws KeyNotFoundException when the assembly never called
                    // CreateOrGetThisFor.
                    concreteInstance = new XmlIo(PathValuesForAssemblies[assemblyData.AssemblyName]).Load<T>();
                }
                catch (ArgumentException)
                {
                    // Each failure sets a specific ErrorType and returns null. The in-game
                    // subtitle is shown only when messages are not suppressed.
                    if (!supressInGameMessage)
                    {
                        UI.ShowSubtitle("~r~Path to " + assemblyData.AssemblyName + " configuration file not found! Please read the guide for troubleshooting.~w~", 10000);
                    }
                    typeOfError = ErrorType.FileNotFound;
                    return null;
                }
                catch (FileNotFoundException)
                {
                    if (!supressInGameMessage)
                    {
                        UI.ShowSubtitle("~r~" + assemblyData.AssemblyName + " configuration file not found! Please read the guide for troubleshooting.~w~", 10000);
                    }
                    typeOfError = ErrorType.FileNotFound;
                    return null;
                }
                catch (KeyNotFoundException)
                {
                    if (!supressInGameMessage)
                    {
                        UI.ShowSubtitle("~r~ The mod has not registered at the configuration provider. Please report this to the developer.~w~", 10000);
                    }
                    typeOfError = ErrorType.KeyNotFound;
                    return null;
                }
                catch (SerializationException)
                {
                    if (!supressInGameMessage)
                    {
                        UI.ShowSubtitle("~r~Malformed " + assemblyData.AssemblyName + " configuration file found! Please read the guide for troubleshooting.~w~", 10000);
                    }
                    typeOfError = ErrorType.SerializationException;
                    return null;
                }
                catch (XmlException)
                {
                    if (!supressInGameMessage)
                    {
                        UI.ShowSubtitle("~r~Malformed or empty " + assemblyData.AssemblyName + " configuration file found! Please read the guide for troubleshooting.~w~", 10000);
                    }
                    typeOfError = ErrorType.XmlException;
                    return null;
                }
                // A load that returns null keeps the Undefined error type and shows no message.
                if (concreteInstance == null)
                {
                    typeOfError = ErrorType.Undefined;
                    return null;
                }

                // Only an exact match between the file's Version and the assembly's version is
                // accepted.
                if (!ConfigVersionMatches(assemblyData.Version, ref concreteInstance))
                {
                    if (!supressInGameMessage)
                    {
                        UI.ShowSubtitle("~r~Wrong " + assemblyData.AssemblyName + " configuration file version found! Please read the guide for troubleshooting.~w~", 10000);
                    }
                    typeOfError = ErrorType.WrongVersion;
                    // A file with the wrong version is rejected as a whole, and the loaded data is
                    // dropped.
                    return null;
                }
                typeOfError = ErrorType.None;
                return concreteInstance;
            }
        }

        /// <summary>
        /// This function is only for unit-test purposes.
        /// </summary>
        internal static void ClearDictionary()
        {
            PathValuesForAssemblies.Clear();
        }

        private static void AddFullPathForAssemblyIfNotAlreadySet(string assemblyName, string fullPathConfigFile)
        {
            lock (SyncLock)
            {
                if (PathValuesForAssemblies.ContainsKey(assemblyName))
                {
                    return;
                }
                PathValuesForAssemblies.Add(assemblyName, fullPathConfigFile);
            }
        }
        
        private static bool ConfigVersionMatches<T>(int majorVersion, ref T config) where T : IConfigurationContainer
        {
            // Exact equality is required, so both an older and a newer file version fail.
            return config.Version == majorVersion;
        }
    }
}
