/*
 * Supplies browser tree items for terminal levels and component pins, plus the column settings
 * that the browser keeps across projects. Each item's description, tooltip and wire lookup reopens
 * its element through ComponentAccessor on every call. When the element is linked, the matching
 * peer sub-element at PeerIndex is also consulted. BrowserSettings loads cross-project settings
 * from storage when it is constructed, then reconciles its detail and wire column lists against
 * built-in default tables. UserSettings reads the sync-on-save flag from the live browser view
 * model, or from a fresh default object when no view model exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Windows;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
	internal class TerminalLevelItem : ComponentSubItem
	{
		/// <summary>
		/// The constructor is private, so this is the only way to build the item outside the class,
		/// and it fills the cached description before the item is returned.
		/// </summary>
		public static TerminalLevelItem CreateInstance(CompositeElementId elementId)
		{
			TerminalLevelItem item = new TerminalLevelItem(elementId);
			item.UpdateCachedDescription();
			return item;
		}

		private TerminalLevelItem(CompositeElementId elementId)
			: base(elementId)
		{
		}

		/// <summary>
		/// Reads the level at Index from the opened terminal and builds "number: L&lt;n&gt;",
		/// adding " {label}" when a label exists. For example, number "X1", Index 2 and label "PE"
		/// give "X1: L3 {PE}". Any exception produces an empty description.
		/// </summary>
		public override ItemDescription Description
		{
			get
			{
				try
				{
					ComponentAccessor<Terminal> compAccessor = new ComponentAccessor<Terminal>();
					compAccessor.Open(_elementId);
					TerminalLevel level = compAccessor.NeutralComponent.get_LevelAt(Index);

					string terminalNoText = AcTextBlock.ConvertToWellFormedAcText(level.Number);
					// An empty or null level number is shown as Util.UndefinedMarker, so the text
					// never starts with a bare colon.
					if (string.IsNullOrEmpty(terminalNoText))
						terminalNoText = Util.UndefinedMarker;

					// Index is zero-based, so one is added to show a one-based level number.
					terminalNoText = string.Concat(terminalNoText, ": L", (Index + 1).ToString());
					if (!string.IsNullOrEmpty(level.Label))
						terminalNoText = string.Concat(terminalNoText, " {", AcTextBlock.ConvertToWellFormedAcText(level.Label), "}");

					return new ItemDescription(terminalNoText, null);
				}
				catch (System.Exception)
				{
				}

				return new ItemDescription(string.Empty, null);
			}
		}

		public override ObservableCollectionEx<ComponentDetail> GetComponentDetails()
		{
			// Details belong to the owning terminal, so they come from the parent. If the parent
			// is missing or is not a TerminalItem, the result is null.
			TerminalItem terminalItem = this.Parent as TerminalItem;
			if (terminalItem == null)
				return null;

			return terminalItem.GetComponentDetails();
		}

		public override string ToolTipText
		{
			// Fills the resource format with the level number, the one-based level and the label.
			// Returns null if opening or reading the terminal throws.
			get
			{
				try
				{
					ComponentAccessor<Terminal> compAccessor = new ComponentAccessor<Terminal>();
					compAccessor.Open(_elementId);
					TerminalLevel level = compAccessor.NeutralComponent.get_LevelAt(Index);
					return string.Format(CultureInfo.InvariantCulture, Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.TerminalLevelTTFormat,
						AcTextBlock.ConvertToWellFormedAcText(level.Number), (Index + 1), AcTextBlock.ConvertToWellFormedAcText(level.Label));
				}
				catch (System.Exception)
				{
				}

				return null;
			}
		}

		/// <summary>
		/// A terminal level has both an external and an internal pin, so wires are gathered from
		/// each pin index returned by get_PinIndex and then merged. Any exception anywhere in the
		/// lookup returns null rather than a partial list.
		/// </summary>
		public override ObservableCollectionEx<WireConnection> GetWireConnections(HashSet<CompositeElementId> localWireConnIds, HashSet<CompositeElementId> peerWireConnIds)
		{
			try
			{
				ComponentAccessor<Terminal> compAccessor = new ComponentAccessor<Terminal>();
				compAccessor.Open(_elementId);

				TerminalLevel level = compAccessor.NeutralComponent.get_LevelAt(Index);
				uint extnPinIndex = compAccessor.NeutralComponent.get_PinIndex(level.ExternalPin);
				uint intlPinIndex = compAccessor.NeutralComponent.get_PinIndex(level.InternalPin);

				// These stay null for an unlinked element, so GetWireConnectionsFromPin gets no
				// peer pin to consult.
				uint? peerClassicExtnPinIndex = null;
				uint? peerClassicIntlPinIndex = null;
				if (_elementId.IsLinked)
				{
					// The peer terminal is read at PeerIndex, not Index, because the peer's levels
					// may be numbered differently.
					TerminalLevel peerLevel = compAccessor.PeerComponent.get_LevelAt(PeerIndex);
					peerClassicExtnPinIndex = compAccessor.PeerComponent.get_PinIndex(peerLevel.ExternalPin);
					peerClassicIntlPinIndex = compAccessor.PeerComponent.get_PinIndex(peerLevel.InternalPin);
				}

				ObservableCollectionEx<WireConnection> conns = GetWireConnectionsFromPin(extnPinIndex, peerClassicExtnPinIndex, localWireConnIds, peerWireConnIds);
				ObservableCollectionEx<WireConnection> intlConns = GetWireConnectionsFromPin(intlPinIndex, peerClassicIntlPinIndex, localWireConnIds, peerWireConnIds);
				// If the external lookup gave null, the internal result is returned as is and may
				// also be null. Otherwise internal wires are appended to the external list, so
				// external wires come first.
				if (conns == null)
					return intlConns;
				else if (intlConns != null)
				{
					foreach (WireConnection wireConn in intlConns)
					{
						conns.Add(wireConn);
					}
				}
				return conns;
			}
			catch (System.Exception)
			{
			}
			return null;
		}

		protected override bool IsLinkModified
		{
			get
			{
				// The && short-circuits, so Util is only called for linked elements. It compares
				// the TerminalLevel at Index with the one at PeerIndex.
				return _elementId.IsLinked &&
					Util.IsSubElementLinkModified(_elementId, typeof(TerminalLevel), Index, PeerIndex);
			}
		}
	}

	internal class PinItem : ComponentSubItem
	{
		public static PinItem CreateInstance(CompositeElementId elementId)
		{
			PinItem item = new PinItem(elementId);
			item.UpdateCachedDescription();
			return item;
		}

		private PinItem(CompositeElementId elementId)
			: base(elementId)
		{
		}

		public override ItemDescription Description
		{
			// The text is chosen in order: the pin name if set, otherwise the undefined marker
			// plus a node label when Position is above zero. An address is then appended in
			// parentheses. For example, an empty name, Position 4 and address "A1" give the
			// marker, a space, PinNodeLabel formatted with "4", then " (A1)".
			get
			{
				try
				{
					ComponentAccessor<Component> compAccessor = new ComponentAccessor<Component>();
					compAccessor.Open(_elementId);
					ComponentPin pin = compAccessor.NeutralComponent.get_PinAt(Index);


					// pin.Name may be empty when there are spare nodes
					string fmtStr = null;

					if (!string.IsNullOrEmpty(pin.Name))
						fmtStr = AcTextBlock.ConvertToWellFormedAcText(pin.Name);
					else if (pin.Position > 0)
					{
						// The space separates the marker from the formatted node label that
						// follows.
						fmtStr = string.Concat(Util.UndefinedMarker, " ");
						fmtStr += string.Format(CultureInfo.InvariantCulture, Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.PinNodeLabel, pin.Position.ToString());
					}

					// If neither branch above set fmtStr, appending to null leaves just "
					// (address)". With no address either, fmtStr stays null.
					if (!string.IsNullOrEmpty(pin.Address))
						fmtStr += string.Format(CultureInfo.InvariantCulture, " ({0})", AcTextBlock.ConvertToWellFormedAcText(pin.Address));

					return new ItemDescription(fmtStr, null); // containing items count is not appplicable in this context
				}
				catch (System.Exception)
				{
				}

				return new ItemDescription(string.Empty, null);
			}
		}

		public override string ToolTipText
		{
			get
			{
				// Only the pin name is formatted here, with no fallback to position, so an unnamed
				// pin gets an empty name in its tooltip.
				try
				{
					ComponentAccessor<Component> compAccessor = new ComponentAccessor<Component>();
					compAccessor.Open(_elementId);

					ComponentPin pin = compAccessor.NeutralComponent.get_PinAt(Index);
					return string.Format(CultureInfo.InvariantCulture, Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.PinNumberTTFormat, AcTextBlock.ConvertToWellFormedAcText(pin.Name));
				}
				catch (System.Exception)
				{
				}

				return null;
			}
		}

		public override ObservableCollectionEx<WireConnection> GetWireConnections(HashSet<CompositeElementId> localWireConnIds, HashSet<CompositeElementId> peerWireConnIds)
		{
			// For a pin, Index is itself the pin index, so no level lookup is needed. The peer
			// index is PeerIndex only when the element is linked.
			try
			{
				uint? peerClassicPinIndex = null;
				if (_elementId.IsLinked)
					peerClassicPinIndex = PeerIndex;

				return GetWireConnectionsFromPin(Index, peerClassicPinIndex, localWireConnIds, peerWireConnIds);
			}
			catch (System.Exception)
			{
			}

			return null;
		}

		protected override bool IsLinkModified
		{
			get
			{
				// Same check as for terminal levels, but it compares ComponentPin sub-elements.
				return _elementId.IsLinked &&
					Util.IsSubElementLinkModified(_elementId, typeof(ComponentPin), Index, PeerIndex);
			}
		}
	}

	/// <summary>
	/// Represents a pair of tree items, an installation-code item and location-code item.
	/// </summary>
	internal class InsLocTreeItems
	{
		public InstallationGroup InstallationItem { get; set; }
		public LocationGroup LocationItem { get; set; }

		public InsLocTreeItems()
		{
		}
	}

	/// <summary>
	/// Browser settings interface. Controls with full UI access are supposed to use this class to
	/// synch their setup/properties across visual states and across application instances.
	/// Notifies clients when UI settings change.
	/// </summary>
	internal class BrowserSettings : BindableBase
	{
		#region Fields

		/// <summary>
		/// Set only through ActiveProjectSettings, whose setter goes through SetProperty.
		/// </summary>
		private PerProjectSettings _perProjectSettings;
		/// <summary>
		/// Starts null if nothing was loaded, but the Init methods run in the constructor create
		/// it, so it is non-null once construction finishes.
		/// </summary>
		private CrossProjectSettings _crossProjectSettings;

		// set-up default nomenclature columns, displaying Inventor compatible items and visibility.
		// For new fields, add to the end and set Inventor specific column visibility to visible (True)
		private List<Tuple<string, Visibility, bool>> _defaultDetailColSettings = new List<Tuple<string, Visibility, bool>>()
		{
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.TagColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ManufacturerColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.CatalogNoColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.Description1Column, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.TerminalStripColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ItemNoColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.AssemblyCodeColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.CategoryColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.Rating1Column, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.Rating2Column, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.TerminalNoColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.Description2Column, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.Description3Column, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.InstallationColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.LocationColumn, Visibility.Hidden, false),
		};

		/// <summary>
		/// Each tuple holds a column name, its default visibility and its IsInventorSpecific flag.
		/// List position sets the default DisplayIndex (position plus one). The list count is
		/// compared with saved settings, so adding or removing an entry discards every saved wire
		/// column layout.
		/// </summary>
		private List<Tuple<string, Visibility, bool>> _defaultWireColSettings = new List<Tuple<string, Visibility, bool>>()
		{
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.WireNoColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.WireIdColumn, Visibility.Visible, true),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FromInstallationColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FromLocationColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FromComponentColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FromPinColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ToInstallationColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ToLocationColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ToComponentColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ToPinColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.CableInstallationColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.CableLocationColumn, Visibility.Visible, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.TypeColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ColorColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.GaugeColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.CableColumn, Visibility.Hidden, false),
			new Tuple<string, Visibility, bool>(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.LengthColumn, Visibility.Visible, true),
		};
		#endregion

		public BrowserSettings()
		{
			// A null stream leaves _crossProjectSettings null, and the first Init call then
			// creates it. Detail columns are reconciled before wire columns, and both run while
			// the stream is still open.
			using (Stream stream = StorageManager.Instance.GetCrossProjectStreamForRead())
			{
				if (stream != null)
					_crossProjectSettings = PersistentObject.LoadFrom<CrossProjectSettings>(stream);

				InitDetailColumnSettings();
				InitWireColumnSettings();
			}
		}

		#region Properties

		/// <summary>
		/// Retrieves the per-project browsing settings
		/// </summary>
		public PerProjectSettings ActiveProjectSettings
		{
			get { return _perProjectSettings; }
			// Assigning through SetProperty rather than to the field lets bound clients be
			// notified of the change.
			set { SetProperty(ref _perProjectSettings, value); }
		}

		/// <summary>
		/// The cross-project settings data object
		/// </summary>
		public CrossProjectSettings CrossProjectSettings
		{
			get { return _crossProjectSettings; }
		}

		/// <summary>
		/// Restore Wire columns to default state.
		/// </summary>
		public void RestoreWireColumnsToDefaults()
		{
			// Passing true keeps the saved entries but rewrites their DisplayIndex and Visibility
			// from the defaults.
			InitWireColumnSettings(true);
		}

		/// <summary>
		/// Restore Detail columns to default state.
		/// </summary>
		public void RestoreDetailColumnsToDefaults()
		{
			InitDetailColumnSettings(true);
		}
		#endregion

		#region Private helpers

		/// <summary>
		/// Initializes the detail nomenclature column settings allowing for Restore to first use defaults.
		/// </summary>
		/// <param name="reset">If false, only intialize if null. Otherwise, restore.</param>
		private void InitDetailColumnSettings(bool reset = false)
		{
			// This count is the single measure used to decide whether saved detail settings still
			// match the defaults.
			int numCols = _defaultDetailColSettings.Count;

			bool hasChanged = false;
			// With no settings at all, a new object is created and the column list is built from
			// scratch.
			if (_crossProjectSettings == null)
			{
				_crossProjectSettings = new CrossProjectSettings();
				hasChanged = true;
			}
			else
			{
				// Detect if column count has changed since last time
				if (_crossProjectSettings.DetailColumnSettings == null ||
					numCols != _crossProjectSettings.DetailColumnSettings.Count)
				{
					// A count mismatch throws away the saved list and rebuilds it. For example, 14
					// saved entries against 15 defaults lose all user order and visibility.
					_crossProjectSettings.DetailColumnSettings = null;
					hasChanged = true;
				}
			}

			// When nothing changed, the saved collection is edited in place rather than replaced.
			var columns = hasChanged ? new ObservableCollection<DataGridColumnSetting>() : _crossProjectSettings.DetailColumnSettings;
			// turn on Inventor specific col visibility only the first time
			for (int i = 0; i < numCols; i++)
			{
				// Saved entries are matched to defaults by position i, not by name.
				var setting = hasChanged ? new DataGridColumnSetting() : columns[i];

				// Name and IsInventorSpecific are refreshed on every call, even without reset, so
				// the saved entries take their names from the current resource strings.
				setting.Name = _defaultDetailColSettings[i].Item1;
				setting.IsInventorSpecific = _defaultDetailColSettings[i].Item3;
				// DisplayIndex is one-based; entry i=0 gets 1. Visibility is applied only for a
				// new list or an explicit reset, so user choices otherwise survive.
				if (hasChanged || reset)
				{
					setting.DisplayIndex = i + 1;
					setting.Visibility = _defaultDetailColSettings[i].Item2;

					// New settings go into the fresh list; on a reset of an existing list they are
					// already members and are changed in place.
					if (hasChanged)
						columns.Add(setting);
				}
			}

			// The rebuilt list is attached only after it is fully populated.
			if (hasChanged)
				_crossProjectSettings.DetailColumnSettings = columns;
		}

		/// <summary>
		/// Initializes the wire nomenclature column settings allowing for Restore to first use defaults.
		/// </summary>
		/// <param name="reset">If false, only intialize if null. Otherwise, restore.</param>
		private void InitWireColumnSettings(bool reset = false)
		{
			// Mirrors InitDetailColumnSettings step for step, using _defaultWireColSettings and
			// WireColumnSettings.
			int numCols = _defaultWireColSettings.Count;

			bool hasChanged = false;
			if (_crossProjectSettings == null)
			{
				_crossProjectSettings = new CrossProjectSettings();
				hasChanged = true;
			}
			else
			{
				// Detect if column count has changed since last time
				if (_crossProjectSettings.WireColumnSettings == null ||
					numCols != _crossProjectSettings.WireColumnSettings.Count)
				{
					// A null or differently sized saved wire list is discarded and rebuilt from
					// the defaults.
					_crossProjectSettings.WireColumnSettings = null;
					hasChanged = true;
				}
			}

			var columns = hasChanged ? new ObservableCollection<DataGridColumnSetting>() : _crossProjectSettings.WireColumnSettings;
			// turn on Inventor specific col visibility only the first time
			for (int i = 0; i < numCols; i++)
			{
				// Reused entries are matched by position, so their names are overwritten from the
				// default at the same index.
				var setting = hasChanged ? new DataGridColumnSetting() : columns[i];

				setting.Name = _defaultWireColSettings[i].Item1;
				setting.IsInventorSpecific = _defaultWireColSettings[i].Item3;
				if (hasChanged || reset)
				{
					// One-based order and default visibility are written only for a rebuilt list
					// or an explicit reset.
					setting.DisplayIndex = i + 1;
					setting.Visibility = _defaultWireColSettings[i].Item2;

					if (hasChanged)
						columns.Add(setting);
				}
			}

			// Attaches the rebuilt wire list only after all entries have been added.
			if (hasChanged)
				_crossProjectSettings.WireColumnSettings = columns;
		}
		#endregion
	}

	public class UserSettings
	{
		/// <summary>
		/// With a live browser view model, the flag comes from its cross-project settings. Without
		/// one, a freshly constructed CrossProjectSettings supplies its default value, and stored
		/// settings are not read.
		/// </summary>
		public static bool IsSyncOnSaveChecked()
		{
			bool checkState = false;
			if (BrowserViewModel.GetInstance() != null)
			{
				checkState = BrowserViewModel.GetInstance().BrowserSettings.CrossProjectSettings.IsSyncOnSaveChecked;
			}
			else
			{
				CrossProjectSettings crossSettings = new CrossProjectSettings();
				checkState = crossSettings.IsSyncOnSaveChecked;
			}
			return checkState;
		}
	}
}
