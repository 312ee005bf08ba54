/*
 * Converts PLC occurrences by reusing the component converter and changing only how pin sequence
 * numbers are derived. A first pass over the pins sets two flags. One records whether any term
 * code contains L or R; the other whether any pin name is non-numeric or empty. A second pass uses
 * those flags to choose a numbering rule for each qualifying pin. It hands each result to
 * AddPinInfoToDataCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Autodesk.Electrical.Data;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Electrical.Mechatronics
{
    internal class DsToMtPlcDataConverter : DsToMtCompDataConverter
    {
        protected DsToMtPlcDataConverter() : base(null) { }
        protected DsToMtPlcDataConverter(MtDataCacheHelper cache) : base(cache) { }
        /// <summary>
        /// Hides the base CreateInstance with new, so the factory's PLC registration creates this
        /// class.
        /// </summary>
        public static new DsToMtDataConverter CreateInstance(MtDataCacheHelper cache)
        {
            return new DsToMtPlcDataConverter(cache);
        }

        protected override Collection<ComponentPinData> CreateMtComponentPinData(Collection<ComponentPinOcc> pinOccs)
        {
            Collection<ComponentPinData> mtPinDataColl = null;
            if (null != pinOccs)
            {
                // Both flags only ever change from false to true, and the scan stops as soon as
                // both are set.
                bool hasPinLR = false;
                bool hasTermText = false;

                //Simple indication scan to gather whether we
                //are gaterhing left/right and if assembly has term text enabled.
                foreach (ComponentPinOcc pinOcc in pinOccs)
                {
                    if (null == pinOcc)
                        continue;

                    //Child occurrence has a pin number
                    if (!hasPinLR && !string.IsNullOrEmpty(pinOcc.TermCode) && Regex.Matches(pinOcc.TermCode, "[lLrR]").Count > 0)
                    {
                        hasPinLR = true;
                    }

                    if (!hasTermText)
                    {
                        //[Pin name]
                        if (!String.IsNullOrEmpty(pinOcc.Term))
                        {
                            int temp;
                            // A Term such as "A1" fails integer parsing and sets the flag. A null
                            // or empty Term sets it as well.
                            hasTermText = !int.TryParse(pinOcc.Term, out temp );
                        }
                        else
                        {
                            hasTermText = true;
                        }
                    }

                    if (hasPinLR && hasTermText)
                    {
                        break;
                    }
                }

                foreach (ComponentPinOcc pinOcc in pinOccs)
                {
                    // Pins with no term code, no ID or a DrawingIndex of zero or less produce no
                    // pin data.
                    if (null != pinOcc && !String.IsNullOrEmpty(pinOcc.TermCode) && null != pinOcc.ID &&
                        pinOcc.ID.DrawingIndex > 0)
                    {
                        int pinSequenceNum = -1;

                        // When term codes carry L or R and every pin name is numeric, the name is
                        // the sequence number directly. For example, Term "7" gives 7, and a
                        // failed parse gives -1.
                        if (hasPinLR && !hasTermText)
                        {
                            //Pin attribute is the numeric pin name
                            if (!int.TryParse(pinOcc.Term, out pinSequenceNum))
                            {
                                pinSequenceNum = -1;
                            }
                        }
                        else
                        {
                            //Pin attribute is term code
                            string tempPinNum = pinOcc.TermCode;
                            // Numbering from the term code runs as follows. "3L" loses its L and
                            // gives 3×2=6. "3R" fails after L removal, loses its R and gives
                            // 3×2−1=5. A plain "4" gives 8 when any L/R code exists, otherwise 4.
                            // "X" gives -1.
                            if (!int.TryParse(tempPinNum, out pinSequenceNum))
                            {
                                //The character L is usually included with the term code.
                                //We need to get rid of this for an integer conversion
                                tempPinNum = Regex.Replace(tempPinNum, "[lL]", String.Empty);
                                if (!int.TryParse(tempPinNum, out pinSequenceNum))
                                {
                                    // The R removal works on the string with L already removed.
                                    tempPinNum = Regex.Replace(tempPinNum, "[rR]", String.Empty);
                                    if (!int.TryParse(tempPinNum, out pinSequenceNum))
                                    {
                                        pinSequenceNum = -1;
                                    }
                                    else
                                    {
                                        pinSequenceNum = ((pinSequenceNum * 2) - 1);
                                    }
                                }
                                else
                                {
                                    pinSequenceNum = (pinSequenceNum * 2);
                                }
                            }
                            else if (hasPinLR)
                            {
                                pinSequenceNum = (pinSequenceNum * 2);
                            }
                        }

                        // mtPinDataColl starts as null and is passed by ref. If no pin qualifies,
                        // null is returned.
                        AddPinInfoToDataCollection(ref mtPinDataColl, pinSequenceNum, pinOcc);
                    }
                }
            }

            return mtPinDataColl;
        }
    }
}
