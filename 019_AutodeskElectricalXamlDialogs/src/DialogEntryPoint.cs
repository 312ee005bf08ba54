/*
 * Exposes modal WPF dialogs to AutoLISP as callable functions, and registers the command class and
 * an empty extension application with AutoCAD at assembly level. Each Lisp function follows the
 * same path. It starts with a nil result, then checks the argument count and each TypedValue's
 * Lisp type with the Expect helpers and ParseList, returning nil at the first mismatch without
 * showing anything. When the arguments pass, it builds the dialog, parents it to the AutoCAD main
 * window before ShowDialog, and turns DialogResult and the dialog's reported choice into a
 * ResultBuffer. Cancelling or closing the dialog leaves the initial nil in place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = System.Windows.Application;

[assembly: CommandClass(typeof(Autodesk.Electrical.XamlDialogs.DialogEntryPoint))]
[assembly: ExtensionApplication(typeof(Autodesk.Electrical.XamlDialogs.DialogApp))]

namespace Autodesk.Electrical.XamlDialogs
{
    /// <summary>
    ///     Autodesk.AutoCAD.Runtime.IExtensionApplication
    /// </summary>
    public class DialogApp : IExtensionApplication
    {
        /// <summary>
        /// AutoCAD calls this when the assembly loads; it does no setup, so the Lisp functions rely
        /// on no state prepared here.
        /// </summary>
        public void Initialize()
        {

        }

        /// <summary>
        /// Called on unload; nothing is held here that needs releasing.
        /// </summary>
        public void Terminate()
        {

        }
    }

    /// <summary>
    /// Static Lisp function handlers with no fields, so each call is independent of the others.
    /// </summary>
    public class DialogEntryPoint
    {
        /// <summary>
        /// A null buffer counts as a mismatch, so callers need no null check of their own. The
        /// count is over the flattened buffer, in which ListBegin and ListEnd markers each take one
        /// slot.
        /// </summary>
        static bool ExpectCount(ResultBuffer args, int expectedCount)
        {
            if (args == null)
                return false;
            var tvs = args.AsArray();
            if (tvs.Length != expectedCount)
                return false;
            return true;
        }
        static bool ExpectListBegin(TypedValue value)
        {
            if (value.TypeCode == (int)LispDataType.ListBegin)
                return true;
            return false;
        }
        static bool ExpectListEnd(TypedValue value)
        {
            if (value.TypeCode == (int)LispDataType.ListEnd)
                return true;
            return false;
        }
        /// <summary>
        /// Both 16-bit and 32-bit Lisp integer codes are accepted, because either may arrive for an
        /// integer argument.
        /// </summary>
        static bool ExpectInteger(TypedValue value)
        {
            if (value.TypeCode == (int)LispDataType.Int16 || value.TypeCode == (int)LispDataType.Int32)
                return true;
            return false;
        }
        static bool ExpectString(TypedValue value)
        {
            if (value.TypeCode == (int)LispDataType.Text)
                return true;
            return false;
        }
        /// <summary>
        /// Collects the items between a ListBegin at startIndex and the next ListEnd, leaving out
        /// both markers. Returns null if startIndex is out of range or does not hold a ListBegin.
        /// Nesting is not tracked, so the first ListEnd ends the scan. Example: for [2, ListBegin,
        /// "a", "b", ListEnd] and startIndex 1, it returns ["a", "b"].
        /// </summary>
        static List<TypedValue> ParseList(TypedValue[] args, int startIndex)
        {
            var ret = new List<TypedValue>();
            if (startIndex >= 0 && startIndex < args.Length)
            {
                int index = startIndex;
                TypedValue tv = args[index];
                if (tv.TypeCode == (int)LispDataType.ListBegin)
                {
                    index++;
                    tv = args[index];
                    while (tv.TypeCode != (int)LispDataType.ListEnd)
                    {
                        ret.Add(tv);
                        index++;
                        tv = args[index];
                    }
                    return ret;
                }
            }
            return null;
        }

        #region SignalUpdateSameDwg
        /// <summary>
        /// Lisp call (ace_xaml_sigupdsamedwg srcCount destCount). Returns T when the dialog is
        /// accepted, and nil on cancel or bad arguments.
        /// </summary>
        [LispFunction("ace_xaml_sigupdsamedwg")]
        public static ResultBuffer SigUpdSameDwg(ResultBuffer args)
        {
            ResultBuffer ret = new ResultBuffer();
            ret.Add(new TypedValue((int)LispDataType.Nil));

            if (!ExpectCount(args, 2))
                return ret;
            TypedValue[] tv = args.AsArray();
            for (int i = 0; i < 2; ++i)
                if (!ExpectInteger(tv[i]))
                    return ret;
            int srcSigs = Convert.ToInt32(tv[0].Value);
            int destSigs = Convert.ToInt32(tv[1].Value);
            // Counts must be non-negative and not both zero. For example, (0 0) or (-1 3) returns
            // nil without a dialog, while (0 1) is accepted.
            if (srcSigs < 0 || destSigs < 0 || srcSigs + destSigs < 1)
                return ret;

            SigUpdSameDwgDialog dialog = new SigUpdSameDwgDialog(srcSigs, destSigs);
            // The owner is set before ShowDialog so the modal dialog belongs to AutoCAD's main
            // window rather than floating unowned.
            dialog.SetParentWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                ret = new ResultBuffer();
                ret.Add(new TypedValue((int)LispDataType.T_atom));
                return ret;
            }
            else
            {
                return ret;
            }
        }
        #endregion

        #region SignalUpdateOtherDwg
        /// <summary>
        /// Lisp call (ace_xaml_sigupdotherdwg srcCount destCount dwgCount). Returns 1 for the
        /// update button, 2 for the task button, and nil otherwise.
        /// </summary>
        [LispFunction("ace_xaml_sigupdotherdwg")]
        public static ResultBuffer SigUpdOtherDwg(ResultBuffer args)
        {
            ResultBuffer ret = new ResultBuffer();
            ret.Add(new TypedValue((int)LispDataType.Nil));

            if (!ExpectCount(args, 3))
                return ret;
            TypedValue[] tv = args.AsArray();
            for (int i = 0; i < 3; ++i)
                if (!ExpectInteger(tv[i]))
                    return ret;
            int srcSigs = Convert.ToInt32(tv[0].Value);
            int destSigs = Convert.ToInt32(tv[1].Value);
            int dwgCount = Convert.ToInt32(tv[2].Value);
            if (srcSigs < 0 || destSigs < 0 || srcSigs + destSigs < 1)
                return ret;
            // At least one drawing must be involved; a zero or negative dwgCount returns nil.
            if (dwgCount < 1)
                return ret;

            SigUpdOtherDwgDialog dialog = new SigUpdOtherDwgDialog(srcSigs, destSigs, dwgCount);
            dialog.SetParentWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                ret = new ResultBuffer();
                switch (dialog.UserChoice)
                {
                    // The integers 1 and 2 equal the numeric values of kUpdate and kTask, so Lisp
                    // receives the same codes the enum defines.
                    case SigUpdOtherDwgDialog.DialogResponseCode.kUpdate:
                        ret.Add(new TypedValue((int)LispDataType.Int32, 1));
                        break;
                    case SigUpdOtherDwgDialog.DialogResponseCode.kTask:
                        ret.Add(new TypedValue((int)LispDataType.Int32, 2));
                        break;
                    // kSkipOrClose and any other value give nil, the same result as cancelling.
                    default:
                        ret.Add(new TypedValue((int)LispDataType.Nil));
                        break;
                }
                return ret;
            }
            else
            {
                return ret;
            }
        }
        #endregion


        #region WireNumberUpdateSameDwg
        /// <summary>
        /// Lisp call (ace_xaml_WireNumUpdSameDwg int string (s0 ... s9)). The flattened buffer
        /// holds 14 values: the integer, the string, ListBegin, ten strings and ListEnd, hence 2 +
        /// 10 + 2.
        /// </summary>
        [LispFunction("ace_xaml_WireNumUpdSameDwg")]
        public static ResultBuffer WireNumUpdSameDwg(ResultBuffer args)
        {
            ResultBuffer ret = new ResultBuffer();
            ret.Add(new TypedValue((int)LispDataType.Nil));

            if (!ExpectCount(args, 2 + 10 + 2))
                return ret;
            TypedValue[] tv = args.AsArray();
            if (!ExpectInteger(tv[0]))
                return ret;
            if (!ExpectString(tv[1]))
                return ret;
            // The list starts at index 2, right after the two scalars. The count check also
            // rejects a list whose ListEnd falls early, such as one with nine strings.
            var foundlist = ParseList(tv, 2);
            if (foundlist == null || foundlist.Count != 10)
                return ret;
            for (int i = 0; i < 10; ++i)
            {
                if (!ExpectString(foundlist[i]))
                    return ret;
            }

            // The ten strings are passed by position, so their order in the Lisp list must match
            // the constructor's parameter order.
            WireNumUpdSameDwgDialog dialog = new WireNumUpdSameDwgDialog(Convert.ToInt32(tv[0].Value), 
                Convert.ToString(tv[1].Value), 
                Convert.ToString(foundlist[0].Value),
                Convert.ToString(foundlist[1].Value),
                Convert.ToString(foundlist[2].Value),
                Convert.ToString(foundlist[3].Value),
                Convert.ToString(foundlist[4].Value),
                Convert.ToString(foundlist[5].Value),
                Convert.ToString(foundlist[6].Value),
                Convert.ToString(foundlist[7].Value),
                Convert.ToString(foundlist[8].Value),
                Convert.ToString(foundlist[9].Value));
            dialog.SetParentWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                ret = new ResultBuffer();
                ret.Add(new TypedValue((int)LispDataType.T_atom));
                return ret;
            }
            else
            {
                return ret;
            }
        }
        #endregion

        #region WireNumberUpdateOtherDwg
        /// <summary>
        /// Same layout as WireNumUpdSameDwg with one extra leading integer: int, int, string,
        /// ListBegin, ten strings, ListEnd, 15 values in all. Return codes follow SigUpdOtherDwg: 1
        /// for update, 2 for task, nil otherwise.
        /// </summary>
        [LispFunction("ace_xaml_WireNumUpdOtherDwg")]
        public static ResultBuffer WireNumUpdOtherDwg(ResultBuffer args)
        {
            ResultBuffer ret = new ResultBuffer();
            ret.Add(new TypedValue((int)LispDataType.Nil));

            if (!ExpectCount(args, 3 + 10 + 2))
                return ret;
            TypedValue[] tv = args.AsArray();
            if (!ExpectInteger(tv[0]))
                return ret;
            if (!ExpectInteger(tv[1]))
                return ret;
            if (!ExpectString(tv[2]))
                return ret;
            // The list begins at index 3, after the three scalars.
            var foundlist = ParseList(tv, 3);
            if (foundlist == null || foundlist.Count != 10)
                return ret;
            for (int i = 0; i < 10; ++i)
            {
                if (!ExpectString(foundlist[i]))
                    return ret;
            }

            WireNumUpdOtherDwgDialog dialog = new WireNumUpdOtherDwgDialog(Convert.ToInt32(tv[0].Value),
                Convert.ToInt32(tv[1].Value),
                Convert.ToString(tv[2].Value),
                Convert.ToString(foundlist[0].Value),
                Convert.ToString(foundlist[1].Value),
                Convert.ToString(foundlist[2].Value),
                Convert.ToString(foundlist[3].Value),
                Convert.ToString(foundlist[4].Value),
                Convert.ToString(foundlist[5].Value),
                Convert.ToString(foundlist[6].Value),
                Convert.ToString(foundlist[7].Value),
                Convert.ToString(foundlist[8].Value),
                Convert.ToString(foundlist[9].Value));
            dialog.SetParentWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                ret = new ResultBuffer();
                switch (dialog.UserChoice)
                {
                    case WireNumUpdOtherDwgDialog.DialogResponseCode.kUpdate:
                        ret.Add(new TypedValue((int)LispDataType.Int32, 1));
                        break;
                    case WireNumUpdOtherDwgDialog.DialogResponseCode.kTask:
                        ret.Add(new TypedValue((int)LispDataType.Int32, 2));
                        break;
                    default:
                        ret.Add(new TypedValue((int)LispDataType.Nil));
                        break;
                }
                return ret;
            }
            else
            {
                return ret;
            }
        }
        #endregion

        #region Wire No Existing Attribute Choice
        /// <summary>
        /// Lisp call (ace_xaml_WireNumExistingAttributeChoice count ((s0..s9) (s0..s9) ...)), where
        /// each of the count sublists holds ten strings. On accept it returns the dialog's
        /// UserAttributeChoiceIndex as an integer; otherwise it returns nil.
        /// </summary>
        [LispFunction("ace_xaml_WireNumExistingAttributeChoice")]
        public static ResultBuffer WireNumExistingAttributeChoice(ResultBuffer args)
        {   
            ResultBuffer ret = new ResultBuffer();
            ret.Add(new TypedValue((int)LispDataType.Nil));
            if (args == null)
                return ret;
            TypedValue[] tv = args.AsArray();
            // very first 0
            if (tv.Length < 1 || !ExpectInteger(tv[0]))
                return ret;
            int count = Convert.ToInt32(tv[0].Value);
            // 0 + { (     12     )}*count +   1
            int expectCount = 0 + 2 + count * (10 + 2) + 1;
            if (!ExpectCount(args, expectCount))
                return ret;
            // index 1//  (  designation-0 .. attribute-k    )*count 
            if (!ExpectListBegin(tv[1]))
                return ret;
            List<List<string>> foundlist = new List<List<string>>();
            // iterate count number
            for (int j = 0; j < count; ++j)
            {
                // Sublist j starts at 2 + j*12. With count 2, the first starts at index 2 and ends
                // at its ListEnd at index 13, and the second begins at index 14.
                var onelist = ParseList(tv, 2 + j * (10+2));
                if (onelist == null || onelist.Count != 10)
                    return ret;
                var oneresult = new List<string>();
                foreach (var val in onelist)
                {
                    if (!ExpectString(val))
                        return ret;
                    oneresult.Add(Convert.ToString(val.Value));
                }
                foundlist.Add(oneresult);
            }
            // + last 1 =
            if (!ExpectListEnd(tv[expectCount - 1]))
                return ret;

            WireNumExistingAttributeChoiceDialog dialog = new WireNumExistingAttributeChoiceDialog(foundlist);
            dialog.SetParentWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                ret = new ResultBuffer();
                // foundlist keeps the order received from Lisp, so this index refers to sublists
                // in that order.
                ret.Add(new TypedValue((int)LispDataType.Int32, dialog.UserAttributeChoiceIndex));
                return ret;
            }
            else
            {
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Lisp call (ace_xaml_FootprintAnnoSetup [left right]). It may be called with no
        /// arguments, in which case both formats start empty; with arguments it needs exactly two
        /// strings. On accept it returns the left and right format strings; otherwise it returns
        /// nil.
        /// </summary>
        [LispFunction("ace_xaml_FootprintAnnoSetup")]
        public static ResultBuffer FootprintAnnoSetup(ResultBuffer args)
        {
            ResultBuffer ret = new ResultBuffer();
            ret.Add(new TypedValue((int)LispDataType.Nil));
            string wirenoL = string.Empty;
            string wirenoR = string.Empty;
            // Unlike the other functions, a null buffer is not rejected here: the dialog still
            // opens, with empty strings.
            if (args != null)
            {
                TypedValue[] tv = args.AsArray();
                if (!ExpectCount(args, 2))
                    return ret;
                if (!ExpectString(tv[0]))
                    return ret;
                if (!ExpectString(tv[1]))
                    return ret;
                wirenoL = Convert.ToString(tv[0].Value);
                wirenoR = Convert.ToString(tv[1].Value);
            }

            FootprintAnnoSetupDialog dialog = new FootprintAnnoSetupDialog(wirenoL, wirenoR);
            dialog.SetParentWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                ResultBuffer rb = new ResultBuffer();
                rb.Add(new TypedValue((int)LispDataType.Text, dialog.GetWireNumberLeft()));
                rb.Add(new TypedValue((int)LispDataType.Text, dialog.GetWireNumberRight()));
                ret = rb;
            }
            return ret;
        }
    }

}
