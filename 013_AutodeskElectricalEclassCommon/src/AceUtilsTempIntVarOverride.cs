/*
 * Temporarily overrides an AutoCAD system variable with an integer and puts the old value back on
 * Dispose, so it is meant to wrap work in a using block. The constructor reads the current value,
 * then writes the new one. Dispose writes the saved value back only if both of those steps
 * succeeded. Every step logs its outcome, and failures are logged instead of thrown.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Electrical.Eclass.Common;

namespace Autodesk.Electrical.Eclass.Common
{
    public class AceUtilsTempIntVarOverride : IDisposable
    {
        private readonly string _variableName;
        private readonly object _originalValue;
        /// <summary>
        /// This starts true after the read succeeds, but the catch sets it back to false, so a
        /// failed SetSystemVariable also turns off restoring.
        /// </summary>
        private readonly bool _isOriginalValueValid;
        private bool _disposed;

        public AceUtilsTempIntVarOverride(string variableName, int newValue)
        {
            _variableName = variableName;
            
            try
            {
                // The value is read before it is overwritten, so what Dispose restores is the
                // value from before the override.
                _originalValue = Application.GetSystemVariable(variableName);
                _isOriginalValueValid = true;
                
                Application.SetSystemVariable(variableName, newValue);
                
                Logger.Info($"System variable {variableName} saved (original: {_originalValue}) and set to {newValue}");
            }
            catch (System.Exception ex)
            {
                _isOriginalValueValid = false;
                Logger.Error($"Failed to save/set system variable {variableName}: {ex.Message}");
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Restoring happens only on an explicit Dispose; the finalizer passes false, so an
                // undisposed instance leaves the variable at the override.
                if (disposing)
                {
                    // Restaurar el valor original solo si se guardó correctamente
                    if (_isOriginalValueValid && _originalValue != null)
                    {
                        try
                        {
                            Application.SetSystemVariable(_variableName, _originalValue);
                            Logger.Info($"System variable {_variableName} restored to original value: {_originalValue}");
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Error($"Failed to restore system variable {_variableName}: {ex.Message}");
                        }
                    }
                }
                // This is set even when restoring failed, so a second Dispose call does not try
                // again.
                _disposed = true;
            }
        }

        ~AceUtilsTempIntVarOverride()
        {
            Dispose(false);
        }
    }
}
