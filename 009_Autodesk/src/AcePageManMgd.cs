/*
 * Managed classes here own native project objects and release them through the standard Dispose
 * pattern; the file also holds string marshaling helpers and NavManager. AceProjData owns a native
 * project-data pointer that AepxProjFiler writes from or reads into, so the data object must exist
 * and not be disposed before either filer call. The marshaling helpers copy strings to unmanaged
 * memory, and marshal_context disposes every helper it has collected in one step. NavManager is
 * created lazily as a single instance that re-raises palette events to its own subscribers,
 * copying component and surface arguments into snapshot objects, and it holds back a sync request
 * until native code reports a quiescent state. Small fixed-layout structs pass release and destroy
 * calls to native code.
 */
#pragma warning disable 0293

namespace vc.cppcli.attributes.w
{
	/// <summary>
	/// The attribute targets assemblies only and allows multiple uses, so it may appear several
	/// times on one assembly; the constructor discards its argument, and nothing else reads it.
	/// </summary>
	[System.AttributeUsage((System.AttributeTargets.Assembly), AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string namespaceName)
		{
		}
	}
}

namespace vc.cppcli.modopts
{
	/// <summary>
	/// Empty marker type with no fields or behavior, so only its identity as a type can matter to
	/// code that refers to it.
	/// </summary>
	internal class IsChar16_t
	{
		public IsChar16_t()
		{
		}
	}

	internal class IsChar32_t
	{
		public IsChar32_t()
		{
		}
	}

	internal class ThisPointer
	{
		public ThisPointer()
		{
		}
	}
}

namespace Autodesk
{
	namespace Electrical
	{
		namespace Project
		{
			public partial class AceProjData : System.IDisposable
			{
				/// <summary>
				/// The underlying integers are set explicitly, 0 through 3, so reordering members
				/// does not change them.
				/// </summary>
				public enum ProjDataType : int
				{
					LocalProjPath = 0,
					LocalProjGUID = 1,
					EmxFilePath = 2,
					EmxGUID = 3,
				}

				/// <summary>
				/// Owning pointer to the native project data; it is null once OnFinalize has
				/// released it, which makes any later release a no-op.
				/// </summary>
				private unsafe AceProjectData* m_pAepxProjData;

				/// <summary>
				/// The managed dispose path has no managed state of its own to release, so it does
				/// only the native cleanup in OnFinalize.
				/// </summary>
				private void OnDispose()
				{
					OnFinalize();
				}

				/// <summary>
				/// Releases the native object at most once: the outer check skips all work when the
				/// pointer is already null, and clearing it afterward makes a repeated Dispose or a
				/// later finalization do nothing.
				/// </summary>
				private unsafe void OnFinalize()
				{
					if (m_pAepxProjData != null)
					{
						AceProjectData* data = m_pAepxProjData;

						if (data != null)
						{
							Module1.ClearProjectData(data);

							// The native object is torn down by ClearProjectData first and only then freed; the
							// second argument is the size passed to the sized delete.
							Module1.delete(data, (System.UIntPtr)128);
						}

						m_pAepxProjData = null;
					}
				}

				/// <summary>
				/// Returns the raw pointer without handing over ownership; after Dispose it is
				/// null, and AepxProjFiler checks for that before using it.
				/// </summary>
				internal unsafe AceProjectData* GetNativeObjectPtr()
				{
					return m_pAepxProjData;
				}

				/// <summary>
				/// Both branches end in OnFinalize, so the native release is the same whether it
				/// comes from Dispose or from finalization; only the route differs.
				/// </summary>
				protected virtual void Dispose(System.Boolean disposing)
				{
					if (disposing)
					{
						OnDispose();
					}
					else
					{
						OnFinalize();
					}
				}

				public void Dispose()
				{
					this.Dispose(true /*0x01*/);

					// Tells the runtime not to finalize this object, because the native data has
					// already been released.
					System.GC.SuppressFinalize(this);

					// Keeps this wrapper reachable until Dispose has fully returned.
					System.GC.KeepAlive(this);
				}
			}
		}
	}
}

namespace Autodesk
{
	namespace Electrical
	{
		namespace Project
		{
			public partial class AepxProjFiler : System.IDisposable
			{
				/// <summary>
				/// Native filer used for both writing and reading; while it is null,
				/// SaveProjectData and GetProjectData return false without touching anything.
				/// </summary>
				private unsafe AcePmUtilsAepxFiler* m_pAepxFiler;

				private void OnDispose()
				{
					ReleaseNativeFiler();
				}

				/// <summary>
				/// Writes projData's native object through the filer. It returns true only when the
				/// filer and projData's native pointer are both non-null; for example, a disposed
				/// projData has a null pointer, so nothing is written and the result is false. True
				/// means the write was issued; the native call's outcome is not inspected.
				/// </summary>
				public unsafe System.Boolean SaveProjectData(AceProjData projData)
				{
					if (m_pAepxFiler != null)
					{
						AceProjectData* nativeData = projData.GetNativeObjectPtr();

						if (nativeData != null)
						{
							Module1.WriteProjectData(m_pAepxFiler, nativeData);

							// Holds this wrapper alive across the native call so the finalizer
							// cannot free m_pAepxFiler while WriteProjectData is still using it.
							System.GC.KeepAlive(this);

							return true;
						}
					}

					return false;
				}

				/// <summary>
				/// Fills the native object that projData already owns, so projData must be created
				/// first. The ref parameter is never reassigned, so the caller keeps the same
				/// instance; the true/false rules match SaveProjectData.
				/// </summary>
				public unsafe System.Boolean GetProjectData(ref AceProjData projData)
				{
					if (m_pAepxFiler != null)
					{
						AceProjectData* nativeData = projData.GetNativeObjectPtr();

						if (nativeData != null)
						{
							Module1.ReadProjectData(m_pAepxFiler, nativeData);

							// As in SaveProjectData, the filer pointer must stay valid until
							// ReadProjectData returns.
							System.GC.KeepAlive(this);

							return true;
						}
					}

					return false;
				}

				/// <summary>
				/// Both branches release the native filer, so disposal and finalization free it the
				/// same way.
				/// </summary>
				protected virtual void Dispose(System.Boolean disposing)
				{
					if (disposing)
					{
						OnDispose();
					}
					else
					{
						ReleaseNativeFiler();
					}
				}

				public void Dispose()
				{
					this.Dispose(true /*0x01*/);

					System.GC.SuppressFinalize(this);

					System.GC.KeepAlive(this);
				}
			}
		}
	}
}

namespace msclr
{
	namespace interop
	{
		/// <summary>
		/// Base type for the string helpers below; it carries only a static flag initialised to
		/// true and no instance state.
		/// </summary>
		internal class context_node_base
		{
			public static bool _Needs_Context = true;

			public context_node_base()
			{
			}
		}

		/// <summary>
		/// Holds an unmanaged ANSI string pointer that FreeString releases on disposal or
		/// finalization.
		/// </summary>
		internal class NativeAnsiString : context_node_base, System.IDisposable
		{
			private unsafe sbyte* _ptr;

			private unsafe void OnDispose()
			{
				Module1.FreeString((void*)_ptr);

				System.GC.KeepAlive(this);
			}

			private unsafe void OnFinalize()
			{
				Module1.FreeString((void*)_ptr);

				System.GC.KeepAlive(this);
			}

			/// <summary>
			/// The disposing branch inlines what OnDispose does, so both branches free _ptr through
			/// FreeString.
			/// </summary>
			protected virtual unsafe void Dispose(System.Boolean disposing)
			{
				if (disposing)
				{
					Module1.FreeString((void*)_ptr);

					System.GC.KeepAlive(this);
				}
				else
				{
					OnFinalize();
				}
			}

			/// <summary>
			/// After the string is freed, finalization is suppressed so the runtime does not
			/// finalize an object whose string is already gone.
			/// </summary>
			public void Dispose()
			{
				this.Dispose(true /*0x01*/);

				System.GC.SuppressFinalize(this);

				System.GC.KeepAlive(this);
			}
		}
	}
}

namespace msclr
{
	namespace interop
	{
		internal partial class NativeUnicodeString : context_node_base, System.IDisposable
		{
			/// <summary>
			/// Address of the unmanaged UTF-16 copy made in the constructor; FreeNativeString
			/// releases it on dispose.
			/// </summary>
			private System.IntPtr _ip;

			/// <summary>
			/// Allocates an unmanaged UTF-16 copy of _from_object and writes its address into the
			/// caller's char* slot. The allocation belongs to this object, so the caller's pointer
			/// is valid only until this object is disposed. A null string gives IntPtr.Zero, which
			/// leaves the caller's pointer null.
			/// </summary>
			public unsafe NativeUnicodeString(char** _to_object, System.String _from_object)
			{
				this._ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);

				*((long*)_to_object) = (long)_ip.ToPointer();

				System.GC.KeepAlive(this);
			}

			private void OnDispose()
			{
				FreeNativeString();
			}

			/// <summary>
			/// Both branches call FreeNativeString; there is no separate managed-only work on the
			/// disposing path.
			/// </summary>
			protected virtual void Dispose(System.Boolean disposing)
			{
				if (disposing)
				{
					FreeNativeString();
				}
				else
				{
					FreeNativeString();
				}
			}

			public void Dispose()
			{
				this.Dispose(true /*0x01*/);

				System.GC.SuppressFinalize(this);

				System.GC.KeepAlive(this);
			}
		}
	}
}

namespace msclr
{
	namespace interop
	{
		/// <summary>
		/// Collects marshaling helpers so that one Dispose releases the unmanaged memory they hold;
		/// anything added to _clean_up_list lives until the context is disposed.
		/// </summary>
		internal class marshal_context : System.IDisposable
		{
			/// <summary>
			/// List of helpers kept in insertion order; entries that are not IDisposable stay in
			/// the list but are skipped at cleanup.
			/// </summary>
			internal readonly System.Collections.Generic.LinkedList<System.Object> _clean_up_list = new System.Collections.Generic.LinkedList<System.Object>();

			public marshal_context()
			{
			}

			/// <summary>
			/// Walks the list from first to last and disposes each IDisposable entry. An empty list
			/// does nothing, and entries are not removed afterward.
			/// </summary>
			private void OnDispose()
			{
				System.IDisposable disposable;

				System.Object item = null;

				System.Collections.Generic.LinkedList<System.Object>.Enumerator enumerator = this._clean_up_list.GetEnumerator();

				while (enumerator.MoveNext())
				{
					item = enumerator.Current;

					disposable = item as System.IDisposable;

					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}

			/// <summary>
			/// Nothing runs on the finalization path, since other managed objects in the list may
			/// already have been finalized and must not be touched then.
			/// </summary>
			protected virtual void Dispose(System.Boolean disposing)
			{
				if (disposing)
				{
					OnDispose();
				}
			}

			/// <summary>
			/// Unlike the other Dispose methods there is no KeepAlive here; the context holds no
			/// native pointer of its own.
			/// </summary>
			public void Dispose()
			{
				this.Dispose(true /*0x01*/);

				System.GC.SuppressFinalize(this);
			}
		}
	}
}

namespace ATL
{
	/// <summary>
	/// Sequential layout with Size 8 matches the single 64-bit field, so the struct has an exact,
	/// fixed size when passed by pointer to native code.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	[System.Runtime.CompilerServices.NativeCppClass]
	internal struct NativeSizedHandle
	{
		private long m_handle;

		/// <summary>
		/// Takes a pointer to the struct and hands it to the native release; m_handle is not
		/// cleared here.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static unsafe void Release(NativeSizedHandle* handle)
		{
			Module1.ReleaseSizedHandle(handle);
		}
	}
}

namespace std
{
	/// <summary>
	/// Size 16 reserves 16 bytes although only the first 8 are named by m_data; the managed side
	/// never reads the remainder.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
	[System.Runtime.CompilerServices.NativeCppClass]
	internal struct exception_ptr
	{
		private long m_data;

		/// <summary>
		/// Hands the struct at the given address to native code for destruction; its fields are not
		/// changed here.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static unsafe void Destroy(exception_ptr* exceptionPtr)
		{
			Module1.__ExceptionPtrDestroy(exceptionPtr);
		}
	}
}

namespace vc.cppcli.attributes.v
{
	[System.AttributeUsage((System.AttributeTargets.Assembly), AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string namespaceName)
		{
		}
	}
}

namespace Autodesk
{
	namespace Electrical
	{
		namespace Project
		{
			/// <summary>
			/// Copies the two identifiers out of the library's ComponentEventArgs at construction,
			/// so subscribers get read-only values that stay fixed even if the source args change
			/// later.
			/// </summary>
			public class ComponentEventArgsWrapper : System.EventArgs
			{
				private System.UIntPtr _localId;

				private System.UIntPtr _peerId;

				public ComponentEventArgsWrapper(Autodesk.Mechatronics.CommonCtrls.ComponentEventArgs e)
				{
					this._localId = e.LocalId;

					this._peerId = e.PeerId;
				}

				public System.UIntPtr LocalId
				{
					get
					{
						return this._localId;
					}
				}

				public System.UIntPtr PeerId
				{
					get
					{
						return this._peerId;
					}
				}
			}
		}
	}
}

namespace Autodesk
{
	namespace Electrical
	{
		namespace Project
		{
			/// <summary>
			/// Snapshot of a SurfEventArgs: tag, installation, location and surface type are copied
			/// once in the constructor and exposed only through getters.
			/// </summary>
			public class SurfEventArgsWrapper : System.EventArgs
			{
				private System.String _tag;

				private System.String _installation;

				private System.String _location;

				private System.Int32 _surftype;

				/// <summary>
				/// The string fields share references with the source args, but strings are
				/// immutable, so the snapshot still cannot change.
				/// </summary>
				public SurfEventArgsWrapper(Autodesk.Mechatronics.CommonCtrls.SurfEventArgs e)
				{
					this._tag = e.TagNumber;
					this._installation = e.Installation;
					this._location = e.Location;
					this._surftype = e.SurfType;
				}

				public System.String Tag
				{
					get
					{
						return this._tag;
					}
				}

				public System.String Installation
				{
					get
					{
						return this._installation;
					}
				}

				public System.String Location
				{
					get
					{
						return this._location;
					}
				}

				public System.Int32 SurfType
				{
					get
					{
						return this._surftype;
					}
				}
			}
		}
	}
}

namespace Autodesk
{
	namespace Electrical
	{
		namespace Project
		{
			public partial class NavManager
			{
				/// <summary>
				/// Int-backed statuses with explicit values 0 through 2.
				/// </summary>
				public enum LocationViewStatus : int
				{
					kOnline = 0,
					kLinkFileError = 1,
					kLoadingData = 2,
				}

				/// <summary>
				/// Each delegate field below backs one public event; null means no subscribers, and
				/// the matching raise_ method checks for that before invoking.
				/// </summary>
				private System.EventHandler<System.EventArgs> m_pLocationPaletteRefreshEvent;

				private System.EventHandler<System.EventArgs> m_pLocationPaletteHelpEvent;

				private System.EventHandler<ComponentEventArgsWrapper> m_pLocationPaletteAssignComponentEvent;

				private System.EventHandler<ComponentEventArgsWrapper> m_pLocationPaletteAssignComponentTreeEvent;

				private System.EventHandler<ComponentEventArgsWrapper> m_pLocationPaletteInsertFromCBEvent;

				private System.EventHandler<SurfEventArgsWrapper> m_pLocationPaletteSurfEvent;

				private System.EventHandler<System.EventArgs> m_pLocationPaletteSyncEvent;

				private System.EventHandler<System.EventArgs> m_pLocationPaletteSyncHelpEvent;

				private System.EventHandler<Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.CompPropToExchange>> m_pLocationPaletteAcceptCompDiffsEvent;

				private System.EventHandler<Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.WirePropToExchange>> m_pLocationPaletteAcceptWireDiffsEvent;

				private System.EventHandler<Autodesk.Mechatronics.CommonCtrls.InsertConnectorEventArgs> m_pLocationPaletteInsertConnectorsEvent;

				/// <summary>
				/// Native palette pointer; OnBeginQuiescentState and OnSaveComplete use it to fetch
				/// the hosted control.
				/// </summary>
				private unsafe AcMgWinformPalette* m_pWFPalette;

				/// <summary>
				/// The single shared instance that GetInstance creates on first use.
				/// </summary>
				private static Autodesk.Electrical.Project.NavManager m_pInstance;

				/// <summary>
				/// CheckCanBeginSync sets this when a sync has to wait; OnBeginQuiescentState
				/// clears it when it starts that waiting sync.
				/// </summary>
				private System.Boolean m_syncWaitingOnQuiescentState;

				/// <summary>
				/// Creates the instance on the first call and returns the same object on every
				/// later call.
				/// </summary>
				public static Autodesk.Electrical.Project.NavManager GetInstance()
				{
					if (m_pInstance == null)
					{
						m_pInstance = new Autodesk.Electrical.Project.NavManager();
					}

					return m_pInstance;
				}

				/// <summary>
				/// Forwards registration to native code; KeepAlive keeps this instance reachable
				/// until the call returns.
				/// </summary>
				public void RegisterEMXCompUpdate()
				{
					Module1.registerEMXCompUpdate();

					System.GC.KeepAlive(this);
				}

				/// <summary>
				/// Returns the native queue status unchanged.
				/// </summary>
				public System.Boolean CheckClientQueueStatus()
				{
					System.Boolean queued = Module1.checkClientQueueStatus();

					System.GC.KeepAlive(this);

					return queued;
				}

				public void UnregisterEMXCompUpdate()
				{
					Module1.unregisterEMXCompUpdate();

					System.GC.KeepAlive(this);
				}

				/// <summary>
				/// Decides whether a local refresh can run. With no open documents it returns true.
				/// Otherwise it reads the named system variable: a missing value, or text that does
				/// not parse as an integer, gives false. A parsed value gives true only for
				/// ForegroundMode or Debug_BackgroundWithConsole. For example, a value that parses
				/// but matches neither mode falls to the default branch, refreshAllowed becomes 0,
				/// and the result is false.
				/// </summary>
				public System.Boolean CheckLocalRefreshAvailable()
				{
					bool available;

					System.Object updateModeValue = null;

					int refreshAllowed, updateMode;

					// Checked first, because with zero documents the system variable is never
					// consulted.
					bool noDocuments = Module1.checkZeroDocState();

					if (noDocuments)
					{
						System.GC.KeepAlive(this);

						available = noDocuments;
					}
					else
					{
						updateModeValue = Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable("AEEMXDATAUPDATEMODE");

						if (updateModeValue == null)
						{
							System.GC.KeepAlive(this);

							available = false;
						}
						else
						{
							updateMode = 0;

							// The variable comes back as an object, so its text form is parsed;
							// TryParse avoids an exception on non-numeric text.
							bool parsed = System.Int32.TryParse(updateModeValue.ToString(), out updateMode);

							if (parsed)
							{
								System.GC.KeepAlive(this);

								// The enum members are cast to int so the raw parsed value can be
								// compared against them.
								switch (updateMode)
								{
									case (int)Autodesk.Mechatronics.EMXElectrical.Common.ASYNCCMDMode.ForegroundMode:
									case (int)Autodesk.Mechatronics.EMXElectrical.Common.ASYNCCMDMode.Debug_BackgroundWithConsole:
									{
										refreshAllowed = 1;
									}
									break;

									default:
									{
										refreshAllowed = 0;
									}
									break;
								}

								available = (refreshAllowed != 0);
							}
							else
							{
								available = false;
							}
						}
					}

					return available;
				}

				/// <summary>
				/// Same native check as the first step of CheckLocalRefreshAvailable, returned
				/// directly.
				/// </summary>
				public System.Boolean CheckZeroDocState()
				{
					System.Boolean noDocuments = Module1.checkZeroDocState();

					System.GC.KeepAlive(this);

					return noDocuments;
				}

				/// <summary>
				/// Returns whether native code reports a quiescent state. When it does not, the
				/// request is recorded in m_syncWaitingOnQuiescentState so OnBeginQuiescentState
				/// can start the sync later; a true result leaves the flag unchanged.
				/// </summary>
				public System.Boolean CheckCanBeginSync()
				{
					bool quiescent = Module1.checkQuiescentState();

					if (!quiescent)
					{
						this.m_syncWaitingOnQuiescentState = true;
					}

					return quiescent;
				}

				/// <summary>
				/// Starts a sync that CheckCanBeginSync held back, at most once per recorded
				/// request.
				/// </summary>
				public unsafe void OnBeginQuiescentState()
				{
					Autodesk.Mechatronics.CommonCtrls.BrowserWFHost browserHost = null;

					if (m_syncWaitingOnQuiescentState)
					{
						// The flag is cleared before the control lookup, so if no browser host is
						// found the pending sync is dropped rather than retried at the next
						// quiescent state.
						m_syncWaitingOnQuiescentState = false;

						// The explicit cast requires the palette control to be a BrowserWFHost or
						// null; a control of another type makes this line throw.
						browserHost = (Autodesk.Mechatronics.CommonCtrls.BrowserWFHost)Module1.GetPaletteControl(m_pWFPalette);

						if (browserHost != null)
						{
							browserHost.Browser.BeginSyncNow();
						}
					}

					System.GC.KeepAlive(this);
				}

				/// <summary>
				/// Passes a save notice to the palette's browser only when the saved file belongs
				/// to the current project; other saves are ignored.
				/// </summary>
				public unsafe void OnSaveComplete(System.Boolean isFileInCurProject)
				{
					Autodesk.Mechatronics.CommonCtrls.BrowserWFHost browserHost = null;

					if (isFileInCurProject)
					{
						browserHost = (Autodesk.Mechatronics.CommonCtrls.BrowserWFHost)Module1.GetPaletteControl(m_pWFPalette);

						if (browserHost != null)
						{
							browserHost.Browser.OnQSave();
						}
					}

					System.GC.KeepAlive(this);
				}

				/// <summary>
				/// Custom accessors store handlers in the backing field with Delegate.Combine and
				/// Delegate.Remove; removing a handler that was never added leaves the field
				/// unchanged. The events below follow the same pattern.
				/// </summary>
				public event System.EventHandler<System.EventArgs> OnLocationPaletteRefresh
				{
					add
					{
						this.m_pLocationPaletteRefreshEvent = (System.EventHandler<System.EventArgs>)System.Delegate.Combine(this.m_pLocationPaletteRefreshEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteRefreshEvent = (System.EventHandler<System.EventArgs>)System.Delegate.Remove(this.m_pLocationPaletteRefreshEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				/// <summary>
				/// Invokes the subscribed handlers in subscription order, passing sender and e
				/// through unchanged, and does nothing when there are none. The other raise_
				/// methods behave the same way.
				/// </summary>
				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteRefresh(System.Object sender, System.EventArgs e)
				{
					if (this.m_pLocationPaletteRefreshEvent != null)
					{
						this.m_pLocationPaletteRefreshEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<System.EventArgs> OnLocationPaletteHelp
				{
					add
					{
						this.m_pLocationPaletteHelpEvent = (System.EventHandler<System.EventArgs>)System.Delegate.Combine(this.m_pLocationPaletteHelpEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteHelpEvent = (System.EventHandler<System.EventArgs>)System.Delegate.Remove(this.m_pLocationPaletteHelpEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteHelp(System.Object sender, System.EventArgs e)
				{
					if (this.m_pLocationPaletteHelpEvent != null)
					{
						this.m_pLocationPaletteHelpEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<ComponentEventArgsWrapper> OnLocationPaletteAssignComponent
				{
					add
					{
						this.m_pLocationPaletteAssignComponentEvent = (System.EventHandler<ComponentEventArgsWrapper>)System.Delegate.Combine(this.m_pLocationPaletteAssignComponentEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteAssignComponentEvent = (System.EventHandler<ComponentEventArgsWrapper>)System.Delegate.Remove(this.m_pLocationPaletteAssignComponentEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteAssignComponent(System.Object sender, ComponentEventArgsWrapper e)
				{
					if (this.m_pLocationPaletteAssignComponentEvent != null)
					{
						this.m_pLocationPaletteAssignComponentEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<ComponentEventArgsWrapper> OnLocationPaletteAssignComponentTree
				{
					add
					{
						this.m_pLocationPaletteAssignComponentTreeEvent = (System.EventHandler<ComponentEventArgsWrapper>)System.Delegate.Combine(this.m_pLocationPaletteAssignComponentTreeEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteAssignComponentTreeEvent = (System.EventHandler<ComponentEventArgsWrapper>)System.Delegate.Remove(this.m_pLocationPaletteAssignComponentTreeEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteAssignComponentTree(System.Object sender, ComponentEventArgsWrapper e)
				{
					if (this.m_pLocationPaletteAssignComponentTreeEvent != null)
					{
						this.m_pLocationPaletteAssignComponentTreeEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<ComponentEventArgsWrapper> OnLocationPaletteInsertFromCB
				{
					add
					{
						this.m_pLocationPaletteInsertFromCBEvent = (System.EventHandler<ComponentEventArgsWrapper>)System.Delegate.Combine(this.m_pLocationPaletteInsertFromCBEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteInsertFromCBEvent = (System.EventHandler<ComponentEventArgsWrapper>)System.Delegate.Remove(this.m_pLocationPaletteInsertFromCBEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteInsertFromCB(System.Object sender, ComponentEventArgsWrapper e)
				{
					if (this.m_pLocationPaletteInsertFromCBEvent != null)
					{
						this.m_pLocationPaletteInsertFromCBEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<SurfEventArgsWrapper> OnLocationPaletteSurf
				{
					add
					{
						this.m_pLocationPaletteSurfEvent = (System.EventHandler<SurfEventArgsWrapper>)System.Delegate.Combine(this.m_pLocationPaletteSurfEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteSurfEvent = (System.EventHandler<SurfEventArgsWrapper>)System.Delegate.Remove(this.m_pLocationPaletteSurfEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteSurf(System.Object sender, SurfEventArgsWrapper e)
				{
					if (this.m_pLocationPaletteSurfEvent != null)
					{
						this.m_pLocationPaletteSurfEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<System.EventArgs> OnLocationPaletteSync
				{
					add
					{
						this.m_pLocationPaletteSyncEvent = (System.EventHandler<System.EventArgs>)System.Delegate.Combine(this.m_pLocationPaletteSyncEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteSyncEvent = (System.EventHandler<System.EventArgs>)System.Delegate.Remove(this.m_pLocationPaletteSyncEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteSync(System.Object sender, System.EventArgs e)
				{
					if (this.m_pLocationPaletteSyncEvent != null)
					{
						this.m_pLocationPaletteSyncEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<System.EventArgs> OnLocationPaletteSyncHelp
				{
					add
					{
						this.m_pLocationPaletteSyncHelpEvent = (System.EventHandler<System.EventArgs>)System.Delegate.Combine(this.m_pLocationPaletteSyncHelpEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteSyncHelpEvent = (System.EventHandler<System.EventArgs>)System.Delegate.Remove(this.m_pLocationPaletteSyncHelpEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteSyncHelp(System.Object sender, System.EventArgs e)
				{
					if (this.m_pLocationPaletteSyncHelpEvent != null)
					{
						this.m_pLocationPaletteSyncHelpEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.CompPropToExchange>> OnLocationPaletteAcceptCompDiffs
				{
					add
					{
						this.m_pLocationPaletteAcceptCompDiffsEvent = (System.EventHandler<Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.CompPropToExchange>>)System.Delegate.Combine(this.m_pLocationPaletteAcceptCompDiffsEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteAcceptCompDiffsEvent = (System.EventHandler<Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.CompPropToExchange>>)System.Delegate.Remove(this.m_pLocationPaletteAcceptCompDiffsEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteAcceptCompDiffs(System.Object sender, Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.CompPropToExchange> e)
				{
					if (this.m_pLocationPaletteAcceptCompDiffsEvent != null)
					{
						this.m_pLocationPaletteAcceptCompDiffsEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.WirePropToExchange>> OnLocationPaletteAcceptWireDiffs
				{
					add
					{
						this.m_pLocationPaletteAcceptWireDiffsEvent = (System.EventHandler<Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.WirePropToExchange>>)System.Delegate.Combine(this.m_pLocationPaletteAcceptWireDiffsEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteAcceptWireDiffsEvent = (System.EventHandler<Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.WirePropToExchange>>)System.Delegate.Remove(this.m_pLocationPaletteAcceptWireDiffsEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteAcceptWireDiffs(System.Object sender, Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.WirePropToExchange> e)
				{
					if (this.m_pLocationPaletteAcceptWireDiffsEvent != null)
					{
						this.m_pLocationPaletteAcceptWireDiffsEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				public event System.EventHandler<Autodesk.Mechatronics.CommonCtrls.InsertConnectorEventArgs> OnLocationPaletteInsertConnectors
				{
					add
					{
						this.m_pLocationPaletteInsertConnectorsEvent = (System.EventHandler<Autodesk.Mechatronics.CommonCtrls.InsertConnectorEventArgs>)System.Delegate.Combine(this.m_pLocationPaletteInsertConnectorsEvent, value);

						System.GC.KeepAlive(this);
					}

					remove
					{
						this.m_pLocationPaletteInsertConnectorsEvent = (System.EventHandler<Autodesk.Mechatronics.CommonCtrls.InsertConnectorEventArgs>)System.Delegate.Remove(this.m_pLocationPaletteInsertConnectorsEvent, value);

						System.GC.KeepAlive(this);
					}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public void raise_OnLocationPaletteInsertConnectors(System.Object sender, Autodesk.Mechatronics.CommonCtrls.InsertConnectorEventArgs e)
				{
					if (this.m_pLocationPaletteInsertConnectorsEvent != null)
					{
						this.m_pLocationPaletteInsertConnectorsEvent(sender, e);
					}

					System.GC.KeepAlive(this);
				}

				/// <summary>
				/// Each forwarder passes a palette event on to this class's subscribers. The ones
				/// that take the library's ComponentEventArgs or SurfEventArgs wrap them first; the
				/// rest pass the args through as received.
				/// </summary>
				private void LocationPaletteRefreshEventForwarder(System.Object sender, System.EventArgs e)
				{
					this.raise_OnLocationPaletteRefresh(sender, e);
				}

				private void LocationPaletteHelpEventForwarder(System.Object sender, System.EventArgs e)
				{
					this.raise_OnLocationPaletteHelp(sender, e);
				}

				/// <summary>
				/// A new wrapper is built for every event, so each raise copies the LocalId and
				/// PeerId current at that moment.
				/// </summary>
				private void LocationPaletteAssignComponentEventForwarder(System.Object sender, Autodesk.Mechatronics.CommonCtrls.ComponentEventArgs e)
				{
					this.raise_OnLocationPaletteAssignComponent(sender, new ComponentEventArgsWrapper(e));
				}

				private void LocationPaletteAssignComponentTreeEventForwarder(System.Object sender, Autodesk.Mechatronics.CommonCtrls.ComponentEventArgs e)
				{
					this.raise_OnLocationPaletteAssignComponentTree(sender, new ComponentEventArgsWrapper(e));
				}

				private void LocationPaletteInsertFromCBForwarder(System.Object sender, Autodesk.Mechatronics.CommonCtrls.ComponentEventArgs e)
				{
					this.raise_OnLocationPaletteInsertFromCB(sender, new ComponentEventArgsWrapper(e));
				}

				/// <summary>
				/// This forwarder sends surf events to OnLocationPaletteSurf, wrapping them in a
				/// SurfEventArgsWrapper.
				/// </summary>
				private void LocationPaletteSurfFromCBForwarder(System.Object sender, Autodesk.Mechatronics.CommonCtrls.SurfEventArgs e)
				{
					this.raise_OnLocationPaletteSurf(sender, new SurfEventArgsWrapper(e));
				}

				private void LocationPaletteSyncEventForwarder(System.Object sender, System.EventArgs e)
				{
					this.raise_OnLocationPaletteSync(sender, e);
				}

				private void LocationPaletteSyncHelpEventForwarder(System.Object sender, System.EventArgs e)
				{
					this.raise_OnLocationPaletteSyncHelp(sender, e);
				}

				private void LocationPaletteAcceptCompDiffsEventForwarder(System.Object sender, Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.CompPropToExchange> e)
				{
					this.raise_OnLocationPaletteAcceptCompDiffs(sender, e);
				}

				private void LocationPaletteAcceptWireDiffsEventForwarder(System.Object sender, Autodesk.Mechatronics.CommonCtrls.DiffElementsEventArgs<Autodesk.Mechatronics.CommonCtrls.WirePropToExchange> e)
				{
					this.raise_OnLocationPaletteAcceptWireDiffs(sender, e);
				}

				private void LocationPaletteInsertConnectorsFromCBForwarder(System.Object sender, Autodesk.Mechatronics.CommonCtrls.InsertConnectorEventArgs e)
				{
					this.raise_OnLocationPaletteInsertConnectors(sender, e);
				}
			}
		}
	}
}

namespace vc.cppcli.attributes.ac
{
	/// <summary>
	/// Same shape as the other CppInlineNamespaceAttribute declarations: it targets assemblies
	/// only, can be repeated, and ignores its constructor argument.
	/// </summary>
	[System.AttributeUsage((System.AttributeTargets.Assembly), AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string namespaceName)
		{
		}
	}
}

namespace vc.cppcli.attributes.j
{
	[System.AttributeUsage((System.AttributeTargets.Assembly), AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string namespaceName)
		{
		}
	}
}

namespace Autodesk
{
	namespace Electrical
	{
		namespace Project
		{
			public partial class Project
			{
				/// <summary>
				/// Native project pointer held by this instance.
				/// </summary>
				private unsafe AcePrmProject* m_pProject;

				/// <summary>
				/// The parameterless constructor is private, so outside code must supply a native
				/// pointer; this path leaves m_pProject null.
				/// </summary>
				private unsafe Project()
				{
					this.m_pProject = null;
				}

				/// <summary>
				/// Stores the given pointer as is with no null check, so a null argument yields an
				/// instance whose native project is null.
				/// </summary>
				public unsafe Project(AcePrmProject* pNativeProj)
				{
					this.m_pProject = pNativeProj;
				}
			}
		}
	}
}
