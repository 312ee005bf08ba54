using System;
using System.Collections.Generic;
using System.Threading;
using Autodesk.Electrical.Eclass.Importer;
using Autodesk.Electrical.Eclass.UI.ViewModels;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// 015's validation stage. Its first step, the check of the target folders, shows its errors
    /// in WPF message boxes, which Mono can't load: the stage reports its phase and progress up to
    /// there, then records that step's error and ends.
    /// </summary>
    public class EclassViewModelTests
    {
        /// <summary>The window's thread: runs what is posted to it at once.</summary>
        private sealed class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        [Fact]
        public void ValidationStageReportsItsPhaseAndProgressThenEndsAtItsWpfStep()
        {
            HostSession.Run("");
            var stage = new ImportValidationProgressViewModel(new ImportSettings(EclassPackage.Lay(false)));
            var changes = new List<string>();
            stage.PropertyChanged += (s, e) => { lock (changes) changes.Add(e.PropertyName + "=" + s.GetType().GetProperty(e.PropertyName).GetValue(s)); };
            var finished = new ManualResetEventSlim();
            stage.StageFinished += (s, e) => finished.Set();
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            try
            {
                Assert.True(stage.OnStageStarted());
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            Assert.True(finished.Wait(TimeSpan.FromSeconds(20)));
            Assert.True(stage.Completed);
            Assert.Equal(new[] { "CurrentPhase=Validation phase validation", "ValidationStatus=Validation status validating directories", "Progress=1" },
                changes.GetRange(0, 3));
            Assert.Contains("PresentationFramework", stage.Errors.ToString());
        }
    }
}
