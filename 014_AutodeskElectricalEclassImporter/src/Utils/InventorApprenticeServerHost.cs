using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using Autodesk.Electrical.Eclass.Common;
using Inventor;

namespace Autodesk.Electrical.Eclass.Importer.Utils
{
    /// <summary>
    /// Singleton host for Inventor Apprentice Server that runs in a separate process.
    /// This solves the single Inventor instance limitation by running ServerHost.exe as an isolated COM server process.
    /// </summary>
    public sealed class InventorApprenticeServerHost : IDisposable
    {
        #region Singleton Pattern
        
        private static InventorApprenticeServerHost _instance;
        
        private Process _serverHostProcess;
        private ApprenticeServerComponent _apprenticeServer;
        private readonly string _rotGuid;
        private bool _disposed = false;
        
        #region Win32 Import for GetActiveObject
        /// <summary>
        /// Retrieves a pointer to a currently running instance of the specified object.
        /// </summary>
        [DllImport("ole32.dll", EntryPoint = "GetActiveObject")]
        private static extern int GetActiveObject(
            ref Guid clsid,
            IntPtr reserved,
            [MarshalAs(UnmanagedType.IUnknown)] out object ppunk);
        #endregion
        
        /// <summary>
        /// Gets the singleton instance of InventorApprenticeServerHost.
        /// </summary>
        private static InventorApprenticeServerHost Instance
        {
            get
            {
                // Create new instance if it doesn't exist
                if (_instance == null || _instance._disposed)
                {
                    // The constructor never throws: startup failures are logged only, so
                    // ApprenticeServer can return null to callers.
                    _instance = new InventorApprenticeServerHost();
                }
                
                return _instance;
            }
        }
        
        /// <summary>
        /// Private constructor to enforce singleton pattern.
        /// </summary>
        private InventorApprenticeServerHost()
        {
            // Each host gets a fresh GUID, so every ServerHost process registers under its own ROT
            // entry. Several servers can then run at once without one attaching to another's
            // entry. The Contains match below is case-sensitive, so the format and upper-casing
            // here must match what appears in the registered display name.
            _rotGuid = Guid.NewGuid().ToString("B").ToUpper();
            
            try
            {
                StartServerHost(EclassImporter.InventorInstalledLocation);
                Logger.Info("[Singleton] InventorApprenticeServerHost initialized.");
            }
            catch (Exception ex)
            {
                Logger.Error($"[Singleton] Failed to initialize InventorApprenticeServerHost: {ex.Message}");
            }
        }
        
        #endregion
        
        #region Public API
        
        /// <summary>
        /// Gets the Apprentice Server COM object, running in a separate process.
        /// This is a singleton - always returns the same instance.
        /// </summary>
        public static ApprenticeServerComponent ApprenticeServer => Instance._apprenticeServer;
        
        /// <summary>
        /// Resets the singleton instance, disposing the current one if it exists.
        /// </summary>
        public static void Reset()
        {
            // Disposing and dropping the instance means the next ApprenticeServer access starts a
            // new ServerHost process. The finalizer may still run later, but it returns at once
            // because the host is already marked disposed.
            if (_instance != null)
            {
                _instance.Dispose();
                _instance = null;
                Logger.Info("[Singleton] InventorApprenticeServerHost reset.");
            }
        }
        
        #endregion
        
        #region Private Methods

        /// <summary>
        /// Starts the ServerHost.exe process and waits for Apprentice Server to register in the ROT.
        /// </summary>
        private void StartServerHost(string inventorBinFolder)
        {
            string serverHostPath = Path.Combine(inventorBinFolder, "ServerHost.exe");
            
            if (!File.Exists(serverHostPath))
            {
                throw new FileNotFoundException($"ServerHost.exe not found at: {serverHostPath}");
            }
            
            Logger.Info($"Starting Inventor ServerHost.exe from: {serverHostPath}");
            Logger.Info($"Using ROT GUID: {_rotGuid}");
            
            try
            {
                // Start ServerHost.exe with arguments that prevent display conflicts
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = serverHostPath,
                    Arguments = $"/Automation /Server:Apprentice /rot:{_rotGuid}",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = inventorBinFolder,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false
                };
                
                // Process.Start returns null when no new process is started, and that case is
                // treated as a startup failure.
                _serverHostProcess = Process.Start(psi);
                
                if (_serverHostProcess == null)
                {
                    throw new InvalidOperationException("Failed to start ServerHost.exe process.");
                }
                
                Logger.Info($"ServerHost.exe started with PID: {_serverHostProcess.Id}");
                
                // Wait for Apprentice Server to register in ROT (with timeout)
                _apprenticeServer = WaitForApprenticeServer(30); // 30 second timeout
                
                if (_apprenticeServer == null)
                {
                    throw new TimeoutException("Timed out waiting for Apprentice Server to start.");
                }
                
                Logger.Info("Successfully connected to Apprentice Server in separate process.");
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to start ServerHost: {ex.Message}");
                // Disposing marks the host as disposed, so the next Instance access builds a new
                // host with a new GUID and a new process. It also kills a process that started but
                // never registered in the ROT.
                Dispose(); // Clean up
                throw;
            }
        }
        
        /// <summary>
        /// Waits for Apprentice Server to register itself in the Running Object Table (ROT).
        /// </summary>
        private ApprenticeServerComponent WaitForApprenticeServer(int timeoutSeconds)
        {
            Logger.Info($"Waiting for Apprentice Server to register in ROT (timeout: {timeoutSeconds}s)...");
            Stopwatch stopwatch = Stopwatch.StartNew();
            
            int attemptCount = 0;
            
            while (stopwatch.Elapsed.TotalSeconds < timeoutSeconds)
            {
                attemptCount++;
                
                try
                {
                    // Check if process has terminated unexpectedly
                    if (_serverHostProcess != null && _serverHostProcess.HasExited)
                    {
                        Logger.Error($"ServerHost.exe process exited prematurely with code: {_serverHostProcess.ExitCode}");
                        return null;
                    }
                    
                    // Try to get the object from ROT
                    var apprenticeServer = GetObjectFromROT();
                    
                    if (apprenticeServer != null)
                    {
                        Logger.Info($"Successfully retrieved Apprentice Server from ROT after {attemptCount} attempts ({stopwatch.ElapsedMilliseconds}ms)");
                        return apprenticeServer;
                    }
                }
                catch (COMException comEx)
                {
                    // MK_E_UNAVAILABLE (0x800401E3) = Object not available yet - normal during startup
                    if (comEx.HResult != unchecked((int)0x800401E3))
                    {
                        Logger.Warning($"Unexpected COM error while waiting for server: 0x{comEx.HResult:X} - {comEx.Message}");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning($"Error checking ROT (attempt {attemptCount}): {ex.Message}");
                }
                
                // Wait before next attempt
                Thread.Sleep(500);
            }
            
            Logger.Error($"Timed out after {attemptCount} attempts waiting for Apprentice Server.");
            return null;
        }
        
        /// <summary>
        /// Retrieves the Apprentice Server object from the Running Object Table using the unique GUID.
        /// </summary>
        private ApprenticeServerComponent GetObjectFromROT()
        {
            IRunningObjectTable runningObjectTable = null;
            IEnumMoniker enumMoniker = null;
            IBindCtx bindCtx = null;
            
            try
            {
                // Get the running object table
                int hResult = GetRunningObjectTable(0, out runningObjectTable);
                
                if (hResult != 0 || runningObjectTable == null)
                {
                    return null;
                }
                
                // Enumerate all running objects
                runningObjectTable.EnumRunning(out enumMoniker);
                
                if (enumMoniker == null)
                {
                    return null;
                }
                
                // Start enumeration from the first ROT entry.
                enumMoniker.Reset();
                
                // Create a bind context
                hResult = CreateBindCtx(0, out bindCtx);
                
                if (hResult != 0 || bindCtx == null)
                {
                    return null;
                }
                
                // Iterate through all moniker objects
                IMoniker[] monikers = new IMoniker[1];
                IntPtr fetchedCount = IntPtr.Zero;
                
                // Next returns 0 (S_OK) only when a moniker was fetched, and S_FALSE (1) ends the
                // loop. Passing IntPtr.Zero as the fetched count means the count is never
                // reported, so only the return value drives the loop.
                while (enumMoniker.Next(1, monikers, fetchedCount) == 0)
                {
                    IMoniker moniker = monikers[0];
                    
                    try
                    {
                        // Get the display name of this moniker
                        moniker.GetDisplayName(bindCtx, null, out string displayName);
                        
                        // Check if this is our Apprentice Server by matching the GUID
                        if (!string.IsNullOrEmpty(displayName) && displayName.Contains(_rotGuid))
                        {
                            Logger.Info($"Found matching ROT entry: {displayName}");
                            
                            // Get the object from ROT
                            runningObjectTable.GetObject(moniker, out object obj);
                            
                            if (obj != null)
                            {
                                // Try multiple cast strategies
                                ApprenticeServerComponent server = null;
                                
                                // Strategy 1: Direct cast
                                server = obj as ApprenticeServerComponent;
                                if (server != null)
                                {
                                    return server;
                                }
                                
                                // Strategy 2: Marshal to typed object
                                try
                                {
                                    // Fallback when the runtime wrapper does not cast straight to
                                    // the interop type. The IUnknown is re-wrapped as the typed
                                    // object instead.
                                    server = (ApprenticeServerComponent)Marshal.GetTypedObjectForIUnknown(
                                        Marshal.GetIUnknownForObject(obj),
                                        typeof(ApprenticeServerComponent)
                                    );
                                    
                                    return server;
                                }
                                catch
                                {
                                    // If marshalling fails, release the object
                                    Marshal.ReleaseComObject(obj);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Silently continue to next moniker if this one fails
                        // This is expected behavior when enumerating ROT
                    }
                    finally
                    {
                        // Every moniker is released on every pass, including the matching one. The
                        // server object returned above comes from GetObject and is released
                        // separately in Dispose.
                        Marshal.ReleaseComObject(moniker);
                    }
                }
                
                return null;
            }
            catch (Exception ex)
            {
                Logger.Warning($"Error accessing ROT: {ex.Message}");
                return null;
            }
            finally
            {
                // Release the COM helpers on every exit path, in reverse order of acquisition.
                if (bindCtx != null)
                {
                    Marshal.ReleaseComObject(bindCtx);
                }
                
                if (enumMoniker != null)
                {
                    Marshal.ReleaseComObject(enumMoniker);
                }
                
                if (runningObjectTable != null)
                {
                    Marshal.ReleaseComObject(runningObjectTable);
                }
            }
        }
        
        /// <summary>
        /// Gets the Running Object Table interface via P/Invoke to ensure correct ref counting.
        /// </summary>
        [DllImport("ole32.dll", EntryPoint = "GetRunningObjectTable")]
        private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable prot);
        
        /// <summary>
        /// Creates a bind context for COM moniker operations.
        /// </summary>
        [DllImport("ole32.dll", EntryPoint = "CreateBindCtx")]
        private static extern int CreateBindCtx(uint reserved, out IBindCtx ppbc);
        
        /// <summary>
        /// Cleanup and release all COM objects and stop the ServerHost process.
        /// </summary>
        private void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            
            // The flag is set before any cleanup, so a second call does nothing even if this run
            // fails partway. Dispose is reached from a startup failure, Reset, IDisposable and the
            // finalizer.
            _disposed = true;
            Logger.Info("[Singleton] Disposing InventorApprenticeServerHost...");
            
            try
            {
                // Close and release Apprentice Server COM object
                if (_apprenticeServer != null)
                {
                    try
                    {
                        // Close runs before the COM reference is released and before the process
                        // is killed, so the server can shut down its own session first.
                        _apprenticeServer.Close();
                        Logger.Info("[Singleton] Apprentice Server closed.");
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning($"[Singleton] Error closing Apprentice Server: {ex.Message}");
                    }

                    try
                    {
                        Marshal.ReleaseComObject(_apprenticeServer);
                        _apprenticeServer = null;
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning($"[Singleton] Error releasing Apprentice Server COM object: {ex.Message}");
                    }
                }
                
                // Terminate ServerHost.exe process
                if (_serverHostProcess != null)
                {
                    try
                    {
                        // Kill only while the process is still running. It may already have exited
                        // on its own.
                        if (!_serverHostProcess.HasExited)
                        {
                            Logger.Info($"[Singleton] Terminating ServerHost.exe process (PID: {_serverHostProcess.Id})...");
                            _serverHostProcess.Kill();
                            Logger.Info("[Singleton] ServerHost.exe process terminated.");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning($"[Singleton] Error terminating ServerHost process: {ex.Message}");
                    }
                    finally
                    {
                        // The process handle is disposed even when Kill throws.
                        _serverHostProcess.Dispose();
                        _serverHostProcess = null;
                    }
                }
                
                Logger.Info("[Singleton] InventorApprenticeServerHost disposed successfully.");
            }
            catch (Exception ex)
            {
                Logger.Error($"[Singleton] Error during InventorApprenticeServerHost disposal: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Destructor to ensure cleanup if Dispose is not called.
        /// </summary>
        ~InventorApprenticeServerHost()
        {
            Dispose();
        }
        
        /// <summary>
        /// Implements IDisposable pattern.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
        
        #endregion
    }
}
