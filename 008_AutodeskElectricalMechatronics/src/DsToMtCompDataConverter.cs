/*
 * Turns the occurrences of one component tag into mechatronics ComponentData records and groups
 * them by drawing path in an OrderedDictionary whose values are always collections. Convert first
 * checks the type of the first occurrence. It then sorts the occurrences into schematic-parent,
 * panel and child lists held in instance fields. From those lists it builds parent records,
 * panel-only records, or both. Each record takes attributes from its occurrence's tag, ID and
 * attribute dictionary, and its pins are keyed by numeric term code and deduplicated by index.
 * Because the sorted lists are instance state, each Convert call replaces the previous call's
 * lists.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Autodesk.Electrical.Data;

#nullable disable
namespace Autodesk.Electrical.Mechatronics
{
  internal class DsToMtCompDataConverter : DsToMtDataConverter
  {
    /// <summary>
    /// The parameterless constructor leaves the cache null, so CacheCompData returns false and
    /// parent records built through such an instance are not cached.
    /// </summary>
    protected DsToMtCompDataConverter()
    {
      this._mtCache = null;
    }

    protected DsToMtCompDataConverter(MtDataCacheHelper cache) => this._mtCache = cache;

    /// <summary>
    /// The factory returns the base converter type, so callers reach this class only through the
    /// overridden Convert and ConvertToPanel.
    /// </summary>
    public static DsToMtDataConverter CreateInstance(MtDataCacheHelper cache)
    {
      return new DsToMtCompDataConverter(cache);
    }

    /// <summary>
    /// Returns false when the tag is null, the list is empty, the first element is null, or the
    /// first element's type is rejected. Only the first element's type decides applicability. After
    /// sorting, both the schematic step and the panel-only step may run in one call, and the method
    /// returns true even if neither adds anything.
    /// </summary>
    public override bool Convert(
      ComponentTag compTag,
      Collection<ComponentOcc> compOccs,
      ref OrderedDictionary compDataGrpByDwgName)
    {
      if (!this.IsApplicable(compTag, compOccs))
        return false;
      // The tag must be stored before IsCreatePanelOnlyData runs, because that check reads its
      // text.
      this._compTag = compTag;
      if (!this.SortCompOccsByType(compOccs))
        return false;
      if (this.IsCreateSchematicData())
        this.CreateSchematicData(ref compDataGrpByDwgName);
      if (this.IsCreatePanelOnlyData())
        this.CreatePanelOnlyData(ref compDataGrpByDwgName);
      return true;
    }

    /// <summary>
    /// This path ignores the sorted fields and the stored tag. It returns false only for a null
    /// list or a failed dictionary insert.
    /// </summary>
    public override bool ConvertToPanel(
      Collection<ComponentOcc> panelComps,
      ref OrderedDictionary compDataGrpByDwgName)
    {
      return this.CreateMtPanelComponentData(panelComps, ref compDataGrpByDwgName);
    }

    /// <summary>
    /// Subclasses may override this to change which first-occurrence types Convert accepts.
    /// </summary>
    protected virtual bool IsApplicable(OccType occType)
    {
      switch (occType)
      {
        case OccType.Panel:
        case OccType.Schematic:
        case OccType.Child:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// All three lists are reset to null first, so lists from an earlier Convert call cannot leak
    /// into this one. Null elements and types other than the three listed are skipped. A list stays
    /// null when no occurrence of its kind exists, which is why the Is* checks test for null.
    /// </summary>
    protected virtual bool SortCompOccsByType(Collection<ComponentOcc> compOccs)
    {
      this._parentCompOccs = null;
      this._panelCompOccs = null;
      this._childCompOccs = null;
      if (compOccs == null || compOccs.Count <= 0)
        return false;
      foreach (ComponentOcc compOcc in compOccs)
      {
        if (compOcc != null)
        {
          switch (compOcc.OccurrenceType)
          {
            case OccType.Schematic:
              if (this._parentCompOccs == null)
                this._parentCompOccs = new Collection<ComponentOcc>();
              this._parentCompOccs.Add(compOcc);
              break;
            case OccType.Panel:
              if (this._panelCompOccs == null)
                this._panelCompOccs = new Collection<ComponentOcc>();
              this._panelCompOccs.Add(compOcc);
              break;
            case OccType.Child:
              if (this._childCompOccs == null)
                this._childCompOccs = new Collection<ComponentOcc>();
              this._childCompOccs.Add(compOcc);
              break;
          }
        }
      }
      return true;
    }

    protected virtual bool IsCreateSchematicData()
    {
      return this._parentCompOccs != null && this._parentCompOccs.Count > 0;
    }

    /// <summary>
    /// Panel-only data is built when panel occurrences exist and either there are no schematic
    /// parents or the tag text is empty. For example, two schematic occurrences plus one panel
    /// occurrence under tag "K1" yield only schematic data. The same occurrences under an empty tag
    /// yield both kinds. A null stored tag counts as not empty.
    /// </summary>
    protected virtual bool IsCreatePanelOnlyData()
    {
      bool hasSchematicParents = this.IsCreateSchematicData();
      bool hasPanelOccs = false;
      if (this._panelCompOccs != null && this._panelCompOccs.Count > 0)
        hasPanelOccs = true;
      bool isTagEmpty = false;
      if (this._compTag != null && string.IsNullOrEmpty(this._compTag.Tag))
        isTagEmpty = true;
      return (!hasSchematicParents || isTagEmpty) & hasPanelOccs;
    }

    /// <summary>
    /// The result of the parent build is discarded, so this always reports true.
    /// </summary>
    protected virtual bool CreateSchematicData(ref OrderedDictionary compDataGrpByDwgName)
    {
      this.CreateMtParentComponentData(this._parentCompOccs, this._childCompOccs, ref compDataGrpByDwgName);
      return true;
    }

    /// <summary>
    /// Like the schematic step, this ignores the per-item insert result and returns true.
    /// </summary>
    protected virtual bool CreatePanelOnlyData(ref OrderedDictionary compDataGrpByDwgName)
    {
      this.CreateMtPanelComponentData(this._panelCompOccs, ref compDataGrpByDwgName);
      return true;
    }

    /// <summary>
    /// This is an overridable hook. Parent records pass true so their own pins are inserted, and
    /// panel records pass false.
    /// </summary>
    protected virtual Autodesk.Mechatronics.Core.ComponentData CreateData(
      ComponentOcc compOcc,
      bool bInsertPinOcc)
    {
      return this.CreateMtComponentData(compOcc, bInsertPinOcc);
    }

    /// <summary>
    /// A pin index of zero or less adds nothing and returns false. A positive index always adds a
    /// pin, creating the collection through the ref parameter if needed. The return value is true
    /// only when the pin also got a nonzero entity handle. A pin without a handle is still added
    /// but reports false.
    /// </summary>
    protected bool AddPinInfoToDataCollection(
      ref Collection<Autodesk.Mechatronics.Core.ComponentPinData> pDataCollection,
      int pinIndex,
      ComponentPinOcc pO)
    {
      bool addedWithHandle = true;
      if (pinIndex > 0)
      {
        Autodesk.Mechatronics.Core.ComponentPinData element = new Autodesk.Mechatronics.Core.ComponentPinData();
        element.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentPinData.INDEX, (object) pinIndex);
        if (!string.IsNullOrEmpty(pO.Term))
          element.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentPinData.NAME, (object) pO.Term);
        if (!string.IsNullOrEmpty(pO.Address))
          element.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentPinData.ADDR, (object) pO.Address);
        if (pO.ID.HexEntityHandle != 0L)
          element.AddDocHdlToCol(new Autodesk.Mechatronics.Core.DocHdlData(pO.ID.DrawingIndex, pO.ID.HexEntityHandle));
        else
          addedWithHandle = false;
        if (pDataCollection == null)
          pDataCollection = new Collection<Autodesk.Mechatronics.Core.ComponentPinData>();
        pDataCollection.Add(element);
      }
      else
        addedWithHandle = false;
      return addedWithHandle;
    }

    /// <summary>
    /// A pin is considered only when it has a term code and an ID whose drawing index is positive.
    /// The term code must parse as an integer. For example, "3" becomes index 3, while "A1" parses
    /// to -1 and is dropped inside AddPinInfoToDataCollection. The method returns null when no pin
    /// qualifies.
    /// </summary>
    protected virtual Collection<Autodesk.Mechatronics.Core.ComponentPinData> CreateMtComponentPinData(
      Collection<ComponentPinOcc> pinOccs)
    {
      Collection<Autodesk.Mechatronics.Core.ComponentPinData> pDataCollection = null;
      if (pinOccs != null)
      {
        foreach (ComponentPinOcc pO in pinOccs)
        {
          if (pO != null && !string.IsNullOrEmpty(pO.TermCode) && pO.ID != null && pO.ID.DrawingIndex > 0)
          {
            int pinIndex = -1;
            if (!int.TryParse(pO.TermCode, out pinIndex))
              pinIndex = -1;
            this.AddPinInfoToDataCollection(ref pDataCollection, pinIndex, pO);
          }
        }
      }
      return pDataCollection;
    }

    /// <summary>
    /// Each child's pins are deduplicated per child and then renumbered after the parent's existing
    /// pins. For example, a parent with two pins and a child whose term codes are 1 and 2 ends up
    /// with pins indexed 3 and 4. This returns true even if no child contributes pins.
    /// </summary>
    protected virtual bool AddMtChildPinData(
      Autodesk.Mechatronics.Core.ComponentData parentCompData,
      Collection<ComponentOcc> childComps)
    {
      if (parentCompData == null || childComps == null)
        return false;
      foreach (ComponentOcc childComp in childComps)
      {
        if (childComp != null)
        {
          Collection<Autodesk.Mechatronics.Core.ComponentPinData> pinDataCollection = this.CreateMtComponentPinData(childComp.Pins);
          if (pinDataCollection != null)
            this.AddMtPinData(parentCompData, pinDataCollection, true);
        }
      }
      return true;
    }

    protected virtual Autodesk.Mechatronics.Core.ComponentData InstantiateCompData()
    {
      return new Autodesk.Mechatronics.Core.ComponentData();
    }

    /// <summary>
    /// This returns false when no cache helper was supplied; otherwise it forwards the helper's
    /// result.
    /// </summary>
    protected virtual bool CacheCompData(
      Autodesk.Mechatronics.Core.ComponentData compData,
      Collection<ComponentOcc> compOccs)
    {
      return this._mtCache != null && this._mtCache.CacheCompData(compData, compOccs);
    }

    /// <summary>
    /// The name, installation and location are copied only when non-empty. The display name is read
    /// only for arrow or wire generic types, and when present it also sets the ISDISPLACEID flag.
    /// The document handle is set only for a positive drawing index and a nonzero entity handle.
    /// </summary>
    protected static bool PopulateMtComponentDataFromOcc(
      ComponentOcc compOcc,
      Autodesk.Mechatronics.Core.ComponentData compData)
    {
      if (compOcc == null || compData == null)
        return false;
      ComponentTag tag = compOcc.Tag;
      if (tag != null)
      {
        string tagText = tag.Tag;
        if (!string.IsNullOrEmpty(tagText))
          compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.NAME, (object) tagText);
        Occurrence occurrence = compOcc;
        if (occurrence.OccurrenceGenericType == OccGenericType.Arrow || occurrence.OccurrenceGenericType == OccGenericType.Wire)
        {
          string displayName = compOcc.Attributes[(object) "DISPNAME"] as string;
          if (!string.IsNullOrEmpty(displayName))
          {
            compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.DISPNAME, (object) displayName);
            compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.ISDISPLACEID, (object) true);
          }
        }
        string installation = tag.Installation;
        if (!string.IsNullOrEmpty(installation))
          compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.INSTCODE, (object) installation);
        string location = tag.Location;
        if (!string.IsNullOrEmpty(location))
          compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.LOCCODE, (object) location);
      }
      if (compOcc.ID != null && compOcc.ID.DrawingIndex > 0 && compOcc.ID.HexEntityHandle != 0L)
        compData.DocHdl = new Autodesk.Mechatronics.Core.DocHdlData(compOcc.ID.DrawingIndex, compOcc.ID.HexEntityHandle);
      return true;
    }

    /// <summary>
    /// This copies a fixed set of catalog and description keys. A missing key or a non-string value
    /// yields null through "as string" and is skipped, so existing attributes on compData stay
    /// untouched.
    /// </summary>
    protected static bool PopulateMtComponentDataFromAttDict(
      OrderedDictionary compAttributes,
      Autodesk.Mechatronics.Core.ComponentData compData)
    {
      if (compAttributes == null || compData == null)
        return false;
      string catalog = compAttributes[(object) "CAT"] as string;
      if (!string.IsNullOrEmpty(catalog))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.CATALOGNUM, (object) catalog);
      string mfg = compAttributes[(object) "MFG"] as string;
      if (!string.IsNullOrEmpty(mfg))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.MFG, (object) mfg);
      string assyCode = compAttributes[(object) "ASSYCODE"] as string;
      if (!string.IsNullOrEmpty(assyCode))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.ASSMCODE, (object) assyCode);
      string catalogCategory = compAttributes[(object) "*CATALOGCATEGORY"] as string;
      if (!string.IsNullOrEmpty(catalogCategory))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.CATEGORY, (object) catalogCategory);
      string desc1 = compAttributes[(object) "DESC1"] as string;
      if (!string.IsNullOrEmpty(desc1))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.DESC1, (object) desc1);
      string desc2 = compAttributes[(object) "DESC2"] as string;
      if (!string.IsNullOrEmpty(desc2))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.DESC2, (object) desc2);
      string desc3 = compAttributes[(object) "DESC3"] as string;
      if (!string.IsNullOrEmpty(desc3))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.DESC3, (object) desc3);
      string item = compAttributes[(object) "ITEM"] as string;
      if (!string.IsNullOrEmpty(item))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.ITEM, (object) item);
      string rating1 = compAttributes[(object) "RATING1"] as string;
      if (!string.IsNullOrEmpty(rating1))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.RATING1, (object) rating1);
      string rating2 = compAttributes[(object) "RATING2"] as string;
      if (!string.IsNullOrEmpty(rating2))
        compData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.RATING2, (object) rating2);
      return true;
    }

    /// <summary>
    /// The dictionary is passed by ref because it is created on first use. Every key maps to a
    /// collection: a new key gets a one-element collection, and an existing non-collection value is
    /// replaced, dropping that value. An empty key or null data returns false without creating
    /// anything.
    /// </summary>
    protected static bool AddMtCompDataToDict(
      ref OrderedDictionary dict,
      string key,
      Autodesk.Mechatronics.Core.ComponentData cData)
    {
      if (string.IsNullOrEmpty(key) || cData == null)
        return false;
      if (dict == null)
        dict = new OrderedDictionary();
      if (dict.Contains((object) key))
      {
        if (dict[(object) key] is Collection<Autodesk.Mechatronics.Core.ComponentData> objList)
        {
          objList.Add(cData);
        }
        else
        {
          objList = new Collection<Autodesk.Mechatronics.Core.ComponentData>();
          objList.Add(cData);
          dict[(object) key] = (object) objList;
        }
      }
      else
      {
        Collection<Autodesk.Mechatronics.Core.ComponentData> objList = new Collection<Autodesk.Mechatronics.Core.ComponentData>();
        objList.Add(cData);
        dict[(object) key] = (object) objList;
      }
      return true;
    }

    /// <summary>
    /// Pins are deduplicated by index before they are appended. With bGeneratePinIndex set,
    /// numbering continues from the current pin count, overwriting each pin's own index. For
    /// example, an existing count of 4 gives new pins indexes 5, 6 and so on. The method returns
    /// true even if deduplication leaves nothing to add.
    /// </summary>
    protected bool AddMtPinData(
      Autodesk.Mechatronics.Core.ComponentData targetCompData,
      Collection<Autodesk.Mechatronics.Core.ComponentPinData> pinDataCollection,
      bool bGeneratePinIndex = false)
    {
      if (targetCompData == null || pinDataCollection == null || pinDataCollection.Count <= 0)
        return false;
      Collection<Autodesk.Mechatronics.Core.ComponentPinData> pinDataWithUniqueIndex = this.ExtractPinDataWithUniqueIndex(pinDataCollection);
      if (pinDataWithUniqueIndex != null && pinDataWithUniqueIndex.Count > 0)
      {
        int index = 0;
        if (targetCompData.Pins == null)
          targetCompData.Pins = new Collection<Autodesk.Mechatronics.Core.ComponentPinData>();
        else
          index = targetCompData.Pins.Count;
        foreach (Autodesk.Mechatronics.Core.ComponentPinData componentPinData in pinDataWithUniqueIndex)
        {
          if (componentPinData != null)
          {
            if (bGeneratePinIndex)
            {
              ++index;
              componentPinData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentPinData.INDEX, (object) index);
            }
            targetCompData.Pins.Add(componentPinData);
          }
        }
      }
      return true;
    }

    /// <summary>
    /// This keeps the first pin seen for each positive index, in original order. A later duplicate
    /// adds its valid document handles to the kept pin instead of being added itself, so two
    /// occurrences of pin 2 become one pin carrying both handles. Pins with an index of zero or
    /// less are dropped, and the method returns null when none remain.
    /// </summary>
    protected Collection<Autodesk.Mechatronics.Core.ComponentPinData> ExtractPinDataWithUniqueIndex(
      Collection<Autodesk.Mechatronics.Core.ComponentPinData> srcPinData)
    {
      Collection<Autodesk.Mechatronics.Core.ComponentPinData> componentPinDataList = null;
      if (srcPinData != null && srcPinData.Count > 0)
      {
        OrderedDictionary orderedDictionary = new OrderedDictionary();
        foreach (Autodesk.Mechatronics.Core.ComponentPinData srcPin in srcPinData)
        {
          if (srcPin != null)
          {
            int key = (int) srcPin.GetAttributeValue(Autodesk.Mechatronics.Core.ComponentPinData.INDEX);
            if (key > 0)
            {
              if (orderedDictionary.Contains((object) key))
              {
                if (orderedDictionary[(object) key] is Autodesk.Mechatronics.Core.ComponentPinData keptPin)
                  this.AddDocHdlColToPinData(keptPin, srcPin.DocHdlCol);
              }
              else
                orderedDictionary.Add((object) key, (object) srcPin);
            }
          }
        }
        foreach (DictionaryEntry dictionaryEntry in orderedDictionary)
        {
          if (dictionaryEntry.Value is Autodesk.Mechatronics.Core.ComponentPinData pinData)
          {
            if (componentPinDataList == null)
              componentPinDataList = new Collection<Autodesk.Mechatronics.Core.ComponentPinData>();
            componentPinDataList.Add(pinData);
          }
        }
      }
      return componentPinDataList;
    }

    /// <summary>
    /// The null and empty checks come before compOccs[0] is read, so an empty or null list returns
    /// false instead of throwing.
    /// </summary>
    private bool IsApplicable(ComponentTag compTag, Collection<ComponentOcc> compOccs)
    {
      return compTag != null && compOccs != null && compOccs.Count > 0 && compOccs[0] != null && this.IsApplicable(compOccs[0].OccurrenceType);
    }

    /// <summary>
    /// Parents are skipped unless their ID has a positive drawing index and a drawing path, and the
    /// path becomes the grouping key. Each parent gets its own freshly built copies of every
    /// child's pins. A failed insert clears the overall result but does not stop the loop, and the
    /// cache result is ignored.
    /// </summary>
    private bool CreateMtParentComponentData(
      Collection<ComponentOcc> parentComps,
      Collection<ComponentOcc> childComps,
      ref OrderedDictionary compDataGrpByDwgName)
    {
      if (parentComps == null)
        return false;
      bool allAdded = true;
      bool hasChildComps = false;
      if (childComps != null && childComps.Count > 0)
        hasChildComps = true;
      foreach (ComponentOcc parentComp in parentComps)
      {
        // The drawing path is required here because it is the dictionary key that
        // AddMtCompDataToDict rejects when empty.
        if (parentComp != null && parentComp.ID != null && parentComp.ID.DrawingIndex > 0 && !string.IsNullOrEmpty(parentComp.ID.DrawingPath))
        {
          Autodesk.Mechatronics.Core.ComponentData compData = this.CreateData(parentComp, true);
          if (compData != null)
          {
            if (hasChildComps)
              this.AddMtChildPinData(compData, childComps);
            if (!DsToMtCompDataConverter.AddMtCompDataToDict(ref compDataGrpByDwgName, parentComp.ID.DrawingPath, compData))
              allAdded = false;
            // Each parent record is cached together with the full child list, even when that list
            // is null.
            this.CacheCompData(compData, childComps);
          }
        }
      }
      return allAdded;
    }

    /// <summary>
    /// Unlike parents, panel occurrences need only a drawing path, with no drawing-index check.
    /// They get no pins and are flagged ISPANEL.
    /// </summary>
    private bool CreateMtPanelComponentData(
      Collection<ComponentOcc> panelComps,
      ref OrderedDictionary compDataGrpByDwgName)
    {
      if (panelComps == null)
        return false;
      bool allAdded = true;
      foreach (ComponentOcc panelComp in panelComps)
      {
        if (panelComp != null && panelComp.ID != null && !string.IsNullOrEmpty(panelComp.ID.DrawingPath))
        {
          Autodesk.Mechatronics.Core.ComponentData cData = this.CreateData(panelComp, false);
          if (cData != null)
          {
            cData.SetAttributeValue(Autodesk.Mechatronics.Core.ComponentData.ISPANEL, (object) true);
            if (!DsToMtCompDataConverter.AddMtCompDataToDict(ref compDataGrpByDwgName, panelComp.ID.DrawingPath, cData))
              allAdded = false;
          }
        }
      }
      return allAdded;
    }

    /// <summary>
    /// The order of steps matters: occurrence fields are set first, then dictionary attributes,
    /// then pins if requested. Later steps only add keys and never clear earlier ones.
    /// </summary>
    private Autodesk.Mechatronics.Core.ComponentData CreateMtComponentData(
      ComponentOcc compOcc,
      bool bInsertPinOccs)
    {
      if (compOcc == null)
        return null;
      Autodesk.Mechatronics.Core.ComponentData compData = this.InstantiateCompData();
      DsToMtCompDataConverter.PopulateMtComponentDataFromOcc(compOcc, compData);
      DsToMtCompDataConverter.PopulateMtComponentDataFromAttDict(compOcc.Attributes, compData);
      if (bInsertPinOccs)
        this.AddMtPinData(compData, this.CreateMtComponentPinData(compOcc.Pins));
      return compData;
    }

    /// <summary>
    /// Only handles that pass IsValid are copied. The method always returns true, and a null target
    /// or an empty collection simply does nothing.
    /// </summary>
    private bool AddDocHdlColToPinData(
      Autodesk.Mechatronics.Core.ComponentPinData tgtPinData,
      Collection<Autodesk.Mechatronics.Core.DocHdlData> docHdlCol)
    {
      if (tgtPinData != null && docHdlCol != null && docHdlCol.Count > 0)
      {
        foreach (Autodesk.Mechatronics.Core.DocHdlData docHdlData in docHdlCol)
        {
          if (docHdlData.IsValid())
            tgtPinData.AddDocHdlToCol(docHdlData);
        }
      }
      return true;
    }

    /// <summary>
    /// This is set by Convert and read by IsCreatePanelOnlyData to decide whether panel-only data
    /// is needed.
    /// </summary>
    protected ComponentTag _compTag;

    /// <summary>
    /// Holds the schematic occurrences that become parent records, filled by SortCompOccsByType.
    /// </summary>
    private Collection<ComponentOcc> _parentCompOccs;

    private Collection<ComponentOcc> _panelCompOccs;

    /// <summary>
    /// Holds the child occurrences whose pins are merged into every parent record.
    /// </summary>
    private Collection<ComponentOcc> _childCompOccs;

    /// <summary>
    /// Parent records are cached through this helper; when it is null, caching is skipped.
    /// </summary>
    protected MtDataCacheHelper _mtCache;
  }
}
