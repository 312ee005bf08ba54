// Stand-in for the electromechanical core library's automation (test) entry points: the path of
// an application's local store, and the comparison of two copies of a local store.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Mechatronics.Core.Automation
{
    public static class MechatronicsAutomationApp
    {
        /// <summary>The file of the application's local store; empty when it has none.</summary>
        public static void GetLocalLogicalStorePath(Application application, ref string path)
        {
            path = application == null ? string.Empty : application.LocalStoreFile;
            if (!File.Exists(path))
                path = string.Empty;
        }

        /// <summary>
        /// Compares two local stores: the components (devices) and wires found in one and not the
        /// other are added by name and by wire number with its ends; the counts are those of the
        /// first store. True when they hold the same.
        /// </summary>
        public static bool CompareApp(string firstStore, string secondStore, ref Collection<string> deviceOccurrences,
            ref Collection<string> wireFromTo, ref int deviceCount, ref int wireCount)
        {
            if (!File.Exists(firstStore) || !File.Exists(secondStore))
                return false;
            XElement first = XDocument.Load(firstStore).Root;
            XElement second = XDocument.Load(secondStore).Root;
            List<string> firstDevices = Devices(first), secondDevices = Devices(second);
            List<string> firstWires = Wires(first), secondWires = Wires(second);
            deviceCount = firstDevices.Count;
            wireCount = firstWires.Count;
            foreach (string device in firstDevices.Except(secondDevices).Concat(secondDevices.Except(firstDevices)))
                deviceOccurrences.Add(device);
            foreach (string wire in firstWires.Except(secondWires).Concat(secondWires.Except(firstWires)))
                wireFromTo.Add(wire);
            return deviceOccurrences.Count == 0 && wireFromTo.Count == 0 && firstDevices.Count == secondDevices.Count && firstWires.Count == secondWires.Count;
        }

        private static List<string> Devices(XElement store)
        {
            return store.Elements("Component").Select(c => (string)c.Attribute("Name") + " " + (string)c.Attribute("Object")).ToList();
        }

        private static List<string> Wires(XElement store)
        {
            return store.Elements("Wire").Select(w => (string)w.Attribute("Number") + " " + (string)w.Attribute("From") + " " + (string)w.Attribute("To")).ToList();
        }
    }
}
