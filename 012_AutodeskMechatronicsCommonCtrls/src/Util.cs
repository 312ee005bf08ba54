using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>Helpers of the browser: the running application, markers, images, natural sort, windows.</summary>
    internal static class Util
    {
        private const string ImageFolder = "pack://application:,,,/Autodesk.Mechatronics.CommonCtrls;component/src/Resources/Images/";

        /// <summary>True when the active application is the electrical one.</summary>
        public static bool IsAceRunning
        {
            get { return ApplicationMgr.Instance.ActiveApplication is ACEApplication; }
        }

        /// <summary>True when the electrical application works without its mechanical peer.</summary>
        public static bool IsAceRunningInLocalMode
        {
            get
            {
                ACEApplication application = ApplicationMgr.Instance.ActiveApplication as ACEApplication;
                return application != null && application.IsOffline();
            }
        }

        /// <summary>True when the electrical application has a project open in the design.</summary>
        public static bool IsInEMXProject
        {
            get
            {
                ACEApplication application = ApplicationMgr.Instance.ActiveApplication as ACEApplication;
                return application != null && !string.IsNullOrEmpty(application.LocalProjectId);
            }
        }

        public static string UndefinedMarker
        {
            get { return Resources.StringResource.UndefinedMarker; }
        }

        public static string LocalCompsMarker
        {
            get { return Resources.StringResource.LocalComps; }
        }

        public static string UnlinkedCompsMarker
        {
            get { return Resources.StringResource.UnlinkedComps; }
        }

        public static ImageSource LinkErrorImageSource
        {
            get { return LoadImage("LinkError.ico"); }
        }

        public static ImageSource LocalCompImageSource
        {
            get { return LoadImage("LocalComp.ico"); }
        }

        public static ImageSource PeerCompImageSource
        {
            get { return LoadImage("PeerComp.ico"); }
        }

        public static ImageSource LinkedCompImageSource
        {
            get { return LoadImage("LinkedComp.ico"); }
        }

        public static ImageSource ModifiedCompImageSource
        {
            get { return LoadImage("ModifiedComp.ico"); }
        }

        /// <summary>The state image of an element: local only, peer only, linked, or linked and modified.</summary>
        public static ImageSource GetStateImageSource(CompositeElementId id, bool isLinkModified)
        {
            if (id.IsLinked)
                return isLinkModified ? ModifiedCompImageSource : LinkedCompImageSource;
            return id.IsPeer ? PeerCompImageSource : LocalCompImageSource;
        }

        /// <summary>
        /// Compares two strings with their digit runs taken as numbers, so "X2" comes before
        /// "X10"; letters compare without case. Null comes before any string.
        /// </summary>
        public static int StringCompareNatural(string left, string right)
        {
            if (ReferenceEquals(left, right))
                return 0;
            if (left == null)
                return -1;
            if (right == null)
                return 1;

            int i = 0, j = 0;
            while (i < left.Length && j < right.Length)
            {
                if (char.IsDigit(left[i]) && char.IsDigit(right[j]))
                {
                    int iEnd = i, jEnd = j;
                    while (iEnd < left.Length && char.IsDigit(left[iEnd])) ++iEnd;
                    while (jEnd < right.Length && char.IsDigit(right[jEnd])) ++jEnd;
                    string leftDigits = left.Substring(i, iEnd - i).TrimStart('0');
                    string rightDigits = right.Substring(j, jEnd - j).TrimStart('0');
                    if (leftDigits.Length != rightDigits.Length)
                        return leftDigits.Length < rightDigits.Length ? -1 : 1;
                    int digits = string.CompareOrdinal(leftDigits, rightDigits);
                    if (digits != 0)
                        return digits < 0 ? -1 : 1;
                    i = iEnd;
                    j = jEnd;
                }
                else
                {
                    int chars = string.Compare(left, i, right, j, 1, StringComparison.CurrentCultureIgnoreCase);
                    if (chars != 0)
                        return chars < 0 ? -1 : 1;
                    ++i;
                    ++j;
                }
            }

            int rest = (left.Length - i).CompareTo(right.Length - j);
            if (rest != 0)
                return rest;
            return Math.Sign(string.Compare(left, right, StringComparison.Ordinal));
        }

        /// <summary>
        /// True when a pin or terminal level of a linked component differs from the one at
        /// peerIndex on its peer component: a level by its number or label, a pin by its name or
        /// address. An element that cannot be read counts as not modified.
        /// </summary>
        public static bool IsSubElementLinkModified(CompositeElementId id, Type subElementType, uint index, uint peerIndex)
        {
            try
            {
                if (subElementType == typeof(TerminalLevel))
                {
                    ComponentAccessor<Terminal> terminals = new ComponentAccessor<Terminal>();
                    terminals.Open(id);
                    TerminalLevel local = terminals.LocalComponent.get_LevelAt(index);
                    TerminalLevel peer = terminals.PeerComponent.get_LevelAt(peerIndex);
                    return !SameText(local.Number, peer.Number) || !SameText(local.Label, peer.Label);
                }

                if (subElementType == typeof(ComponentPin))
                {
                    ComponentAccessor<Component> components = new ComponentAccessor<Component>();
                    components.Open(id);
                    ComponentPin local = components.LocalComponent.get_PinAt(index);
                    ComponentPin peer = components.PeerComponent.get_PinAt(peerIndex);
                    return !SameText(local.Name, peer.Name) || !SameText(local.Address, peer.Address);
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        /// <summary>True when both ends of the two wires are on the same linked components, end for end.</summary>
        public static bool IsSameLinkedEnds(Connector localWire, Connector peerWire)
        {
            return IsSameLinked(localWire.FromComponent, peerWire.FromComponent)
                && IsSameLinked(localWire.ToComponent, peerWire.ToComponent);
        }

        /// <summary>A copy of the collection with a clone of each item.</summary>
        public static object DeepCopy<T>(IEnumerable<T> items) where T : ICloneable
        {
            if (items == null)
                return null;
            var copy = new ObservableCollection<T>();
            foreach (T item in items)
                copy.Add((T)item.Clone());
            return copy;
        }

        /// <summary>The nearest ancestor of type T in the visual tree, or null.</summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject current = child;
            while (current != null)
            {
                T found = current as T;
                if (found != null)
                    return found;
                current = (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                    ? VisualTreeHelper.GetParent(current)
                    : LogicalTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// The point of the visual in desktop units (device independent), or null when the
        /// visual is not shown.
        /// </summary>
        public static Point? PointToDesktop(Visual visual, Point point)
        {
            PresentationSource source = PresentationSource.FromVisual(visual);
            if (source == null || source.CompositionTarget == null)
                return null;
            Point screen = visual.PointToScreen(point);
            return source.CompositionTarget.TransformFromDevice.Transform(screen);
        }

        /// <summary>Moves the window so that it lies wholly in the work area of the screen.</summary>
        public static void CalculateWindowInScreenPosition(Window window)
        {
            Rect workArea = SystemParameters.WorkArea;
            if (window.Left + window.ActualWidth > workArea.Right)
                window.Left = workArea.Right - window.ActualWidth;
            if (window.Top + window.ActualHeight > workArea.Bottom)
                window.Top = workArea.Bottom - window.ActualHeight;
            if (window.Left < workArea.Left)
                window.Left = workArea.Left;
            if (window.Top < workArea.Top)
                window.Top = workArea.Top;
        }

        private static bool IsSameLinked(Component left, Component right)
        {
            return left != null && right != null && left.Id.IsLinked && left.Id.Equals(right.Id);
        }

        private static bool SameText(string left, string right)
        {
            return string.Equals(left ?? string.Empty, right ?? string.Empty, StringComparison.Ordinal);
        }

        private static ImageSource LoadImage(string name)
        {
            return new BitmapImage(new Uri(ImageFolder + name, UriKind.Absolute));
        }
    }
}
