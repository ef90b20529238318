/*
 * Static design-time helpers that detect the host IDE process and its version, read a registry key
 * name from an assembly's embedded Strings.resources, save and restore window bounds in the
 * registry, build unique names for components, columns and mappings, find a designer's root
 * component, load embedded bitmaps, build a rich text box with a clipboard menu, and look for
 * installed help books. Embedded resources are located by prefixing the resource name with
 * GetAssemblyBaseName, so that method's trimming rules decide every such lookup. The host kind,
 * IDE version and registry key name are cached in static fields that are filled only when
 * detection succeeds, so a failed detection is repeated on each access. Window bounds are stored
 * as the Left, Top, Width, Height and State values of one subkey, and SaveFormPosition and
 * RestoreFormPosition are the matching pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.CodeDom.Compiler;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Devart.Data;
using Devart.Data.Design;
using System.Globalization;
using Microsoft.Win32;

namespace Devart.Common.Design
{
	using UnsafeNativeMethods = global::Devart.Common.UnsafeNativeMethods;

	internal class DesignHelpers
	{
		/// <summary>
		/// The save and restore methods share these registry value names, so a value that
		/// SaveFormPosition or SaveRectangle writes is found by the same name on restore; strRegKey
		/// is the resource entry that holds the key name.
		/// </summary>
		private const string strRegKey = "REG_KEY";
		private const string strLeft = "Left";
		private const string strTop = "Top";
		private const string strWidth = "Width";
		private const string strHeight = "Height";
		private const string strState = "State";

		/// <summary>
		/// These back RegistryKeyName and HostKind. Empty and None mean the value has not been
		/// found yet, so the getters look again on the next access.
		/// </summary>
		static string regKeyName = string.Empty;
		static DesignerMode hostKind = DesignerMode.None;

		#region Properties

		/// <summary>
		/// Maps the lower-cased file name of the current process's main module to a host kind:
		/// DEVENV.EXE becomes devenv.exe and yields VisualStudio, and bds.exe yields Bds. Any other
		/// executable leaves hostKind at None, so the process is queried again on every later read.
		/// </summary>
		static public DesignerMode HostKind
		{
			get
			{
				if (hostKind == DesignerMode.None)
				{
					string appName;
					using (Process proc = Process.GetCurrentProcess())
						appName = Path.GetFileName(proc.MainModule.FileName).ToLower(CultureInfo.InvariantCulture);

					switch (appName)
					{
						case "devenv.exe":
						case "wdexpress.exe":
						case "vcsexpress.exe":
						case "vcppexpress.exe":
						case "vbexpress.exe":
						case "vwdexpress.exe":
							hostKind = DesignerMode.VisualStudio;
							break;
						case "bds.exe":
							hostKind = DesignerMode.Bds;
							break;
					}
				}

				return hostKind;
			}
		}

		/// <summary>
		/// Scans Strings.resources in the assembly that contains this class for the REG_KEY entry,
		/// because OpenCallerResource searches the assembly of the code that called it. When the
		/// entry is missing, the cache stays empty and the resource is read again on the next
		/// access.
		/// </summary>
		static public string RegistryKeyName
		{
			get
			{
				if (regKeyName == null || regKeyName == string.Empty)
				{
					ResourceReader resReader = new ResourceReader(OpenCallerResource("Strings.resources"));
					IDictionaryEnumerator lDict = resReader.GetEnumerator();
					while (lDict.MoveNext())
					{
						if ((string)lDict.Key == strRegKey)
						{
							regKeyName = (string)lDict.Value;
							break;
						}
					}
					resReader.Close();
				}

				return regKeyName;
			}
		}

		/// <summary>
		/// Does the same lookup as RegistryKeyName, but in the assembly that defines the caller's
		/// runtime type, and caches nothing. The finally block closes the reader even when a cast
		/// throws, and an absent entry returns an empty string.
		/// </summary>
		static public string ReadRegistryKeyName(object caller)
		{
			if (caller == null)
				throw new ArgumentNullException("caller");

			string regKey = string.Empty;
			ResourceReader resReader = new ResourceReader(OpenAssemblyResource(caller.GetType().Assembly, "Strings.resources"));
			try
			{
				foreach (DictionaryEntry lDict in resReader)
					if ((string)lDict.Key == strRegKey)
					{
						regKey = (string)lDict.Value;
						break;
					}
			}
			finally
			{
				resReader.Close();
			}
			return regKey;
		}

		#endregion

		#region Resources and window state

		/// <summary>
		/// The manifest name is the base name, a dot and resName, so base Foo.Design with
		/// Strings.resources gives Foo.Design.Strings.resources. GetManifestResourceStream returns
		/// null when no such resource is embedded.
		/// </summary>
		static public Stream OpenCallerResource(string resName)
		{
			// This searches the assembly whose code called this method, not a fixed assembly.
			Assembly asm = Assembly.GetCallingAssembly();
			string assName = GetAssemblyBaseName(asm);
			return asm.GetManifestResourceStream(assName + "." + resName);
		}

		/// <summary>
		/// Uses the same naming rule as OpenCallerResource, but for an explicitly given assembly.
		/// </summary>
		static public Stream OpenAssemblyResource(Assembly asm, string resName)
		{
			string assName = GetAssemblyBaseName(asm);
			return asm.GetManifestResourceStream(assName + "." + resName);

		}

		/// <summary>
		/// Writes the form's normal-state bounds and whether it is maximized under subKey, creating
		/// the subkey if it is absent.
		/// </summary>
		static public void SaveFormPosition(RegistryKey regKey, string subKey, Form form)
		{
			RegistryKey key = regKey.CreateSubKey(subKey);

			// When the form is minimized or maximized, its Left, Top, Width and Height describe
			// that state, so the normal rectangle is read from the window placement instead. The
			// struct length must be set before GetWindowPlacement is called.
			if (form.WindowState != FormWindowState.Normal)
			{
				NativeMethods.WINDOWPLACEMENT placement = new NativeMethods.WINDOWPLACEMENT();
				placement.length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
				placement.flags = 0;
				placement.showCmd = 0;
				placement.ptMinPosition_x = 0;
				placement.ptMinPosition_y = 0;
				placement.ptMaxPosition_x = 0;
				placement.ptMaxPosition_y = 0;
				placement.rcNormalPosition_left = 0;
				placement.rcNormalPosition_top = 0;
				placement.rcNormalPosition_right = 0;
				placement.rcNormalPosition_bottom = 0;

				UnsafeNativeMethods.GetWindowPlacement(form.Handle, ref placement);

				key.SetValue(strLeft, placement.rcNormalPosition_left);
				key.SetValue(strTop, placement.rcNormalPosition_top);
				// The placement gives edges, so the size is derived from them: left 100 and right
				// 900 give a width of 800.
				key.SetValue(strWidth, placement.rcNormalPosition_right - placement.rcNormalPosition_left);
				key.SetValue(strHeight, placement.rcNormalPosition_bottom - placement.rcNormalPosition_top);
			}
			else
			{
				key.SetValue(strLeft, form.Left);
				key.SetValue(strTop, form.Top);
				key.SetValue(strWidth, form.Width);
				key.SetValue(strHeight, form.Height);
			}

			// Only Maximized is kept as a state; a minimized form is saved as Normal, so it
			// reopens in its normal rectangle.
			if (form.WindowState == FormWindowState.Maximized)
				key.SetValue(strState, (int)FormWindowState.Maximized);
			else
				key.SetValue(strState, (int)FormWindowState.Normal);

			key.Close();
		}

		static public void SaveRectangle(RegistryKey regKey, string subKey, Rectangle bounds)
		{
			RegistryKey key = regKey.CreateSubKey(subKey);

			key.SetValue(strLeft, bounds.Left);
			key.SetValue(strTop, bounds.Top);
			key.SetValue(strWidth, bounds.Width);
			key.SetValue(strHeight, bounds.Height);

			key.Close();
		}

		/// <summary>
		/// Applies saved values selectively. The flags choose position, size or both; each missing
		/// value falls back to the form's current one; and a missing subkey only centers the form
		/// on its parent, and only when Position is requested.
		/// </summary>
		static public void RestoreFormPosition(RegistryKey regKey, string subKey, Form form, WindowRestoreFlags flags)
		{
			RegistryKey key = regKey.OpenSubKey(subKey);

			if (key != null)
			{
				// If either coordinate is absent, the form is centered on its parent whatever the
				// flags say. Otherwise the coordinates are applied only when the Position flag is
				// set.
				if (key.GetValue(strLeft) == null || key.GetValue(strTop) == null)
					form.StartPosition = FormStartPosition.CenterParent;
				else
					if ((flags & WindowRestoreFlags.Position) != 0)
					{
						form.Left = (int)key.GetValue(strLeft, form.Left);
						form.Top = (int)key.GetValue(strTop, form.Top);
					}

				// Size and window state are restored only for border styles a user can resize, so
				// fixed dialogs keep their designed size.
				if ((flags & WindowRestoreFlags.Size) != 0)
				{
					if (form.FormBorderStyle == FormBorderStyle.None ||
						form.FormBorderStyle == FormBorderStyle.Sizable ||
						form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
					{
						form.WindowState = (FormWindowState)key.GetValue(strState, (int)form.WindowState);
						form.Width = (int)key.GetValue(strWidth, form.Width);
						form.Height = (int)key.GetValue(strHeight, form.Height);
					}
				}

				// The rectangle covers the form's top strip at its current position: its height is
				// the form height minus the client height. If less than 10 pixels of its width, or
				// none of its height, lies on the primary screen, the form moves to the origin.
				// For example, Left -2000 on a screen starting at 0 gives an empty intersection
				// and a Location of (0, 0).
				Rectangle clientRect = new Rectangle(form.Left, form.Top, form.Width, form.Height - form.ClientSize.Height);
				clientRect.Intersect(Screen.PrimaryScreen.Bounds);

				if (clientRect.Width < 10 || clientRect.Height == 0)  // form is not visible
					form.Location = new Point(0, 0);

				key.Close();
			}
			else
			{
				if ((flags & WindowRestoreFlags.Position) != 0)
					form.StartPosition = FormStartPosition.CenterParent;
			}
		}

		static public void RestoreFormPosition(RegistryKey regKey, string subKey, Form form)
		{
			RestoreFormPosition(regKey, subKey, form, WindowRestoreFlags.Position | WindowRestoreFlags.Size);
		}

		/// <summary>
		/// Reads the four values into bounds, each falling back to its current value, then applies
		/// RestoreFormPosition's on-screen check to the whole rectangle. A missing subkey leaves
		/// bounds unchanged. The int casts rely on the values being DWORDs, as SaveRectangle writes
		/// them.
		/// </summary>
		static public void RestoreRectangle(RegistryKey regKey, string subKey, ref Rectangle bounds)
		{
			RegistryKey key = regKey.OpenSubKey(subKey);

			if (key != null)
			{
				bounds.X = (int)key.GetValue(strLeft, bounds.Left);
				bounds.Y = (int)key.GetValue(strTop, bounds.Top);
				bounds.Width = (int)key.GetValue(strWidth, bounds.Width);
				bounds.Height = (int)key.GetValue(strHeight, bounds.Height);

				Rectangle clientRect = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
				clientRect.Intersect(Screen.PrimaryScreen.Bounds);

				if (clientRect.Width < 10 || clientRect.Height == 0)  // form is not visible
					bounds.Location = new Point(0, 0);

				key.Close();
			}
		}
		
		/// <summary>
		/// Bit flags for RestoreFormPosition that can be combined, as the three-argument overload
		/// does with Position | Size.
		/// </summary>
		[Flags]
		public enum WindowRestoreFlags
		{
			Position = 0x01,
			Size = 0x02
		}

		#endregion

		#region Component helpers

		/// <summary>
		/// Returns the command name derived from the type name of a command object.
		/// </summary>
		/// <param name="command">Command object whose type name contains "Command".</param>
		/// <returns>The command name starting with a lower-case letter.</returns>

		static public string GetCommandName(object command)
		{
			// The result is the type name cut before its first "Command", with the first letter
			// lower-cased: RefreshCommand gives refresh. A name without "Command" makes IndexOf
			// return -1 and Substring throw. A name that starts with it leaves an empty string,
			// and indexing that string throws.
			string commandName = command.GetType().Name;
			commandName = commandName.Substring(0, commandName.IndexOf("Command"));
			commandName = char.ToLower(commandName[0], CultureInfo.InvariantCulture).ToString() + commandName.Substring(1);
			return commandName;
		}

		/// <summary>
		/// Sets or clears value of the DesignTimeVisible property of a component.
		/// </summary>
		/// <param name="component">Component instance that has a DesignTimeVisible property.</param>
		static public void SetDesignTimeVisible(object component, bool value)
		{
			if (component == null)
				return;

			// The property is found by exact, case-sensitive name among the type's properties. A
			// type without it is left untouched, and so is a null component.
			PropertyDescriptor property = TypeDescriptor.GetProperties(component.GetType()).Find("DesignTimeVisible", false);
			if (property != null)
				property.SetValue(component, value);
		}

		/// <summary>
		/// Generates a designtime unique name for a component.
		/// </summary>
		/// <param name="prefix">Component name prefix.</param>
		/// <param name="host">Host IDesignerHost instance.</param>
		/// <returns>Returns a designtime unique name.</returns>
		static public string GenerateUniqueName(string prefix, IDesignerHost host)
		{
			// Tries prefix1, prefix2 and so on until the container's name indexer finds no
			// component; with button1 and button2 present, the result is button3.
			ComponentCollection lComponents = host.Container.Components;
			int lNumber = 1;
			string lResult = prefix + lNumber;
			while (lComponents[lResult] != null)
			{
				++lNumber;
				lResult = prefix + lNumber;
			}
			return lResult;
		}

		/// <summary>
		/// Returns an icon for a specified type. If type is not specified or no icon has been found, returns the None.bmp resource of the calling assembly.
		/// </summary>
		static public Bitmap GetToolboxBitmap(Type type)
		{
			// The toolbox item's bitmap is preferred. Otherwise None.bmp is loaded from the
			// assembly that called this method, with white made transparent, or null is returned
			// if that resource is absent.
			ToolboxItem lTBItem = null;
			if (type != null)
				lTBItem = ToolboxService.GetToolboxItem(type);

			if (lTBItem != null)
				return lTBItem.Bitmap;
			else
			{
				Assembly callingAssembly = Assembly.GetCallingAssembly();
				string assName = GetAssemblyBaseName(callingAssembly);
				string resName = assName + ".None.bmp";
				Stream strm = callingAssembly.GetManifestResourceStream(resName);
				if (strm != null)
				{
					Bitmap img = new Bitmap(strm);
					img.MakeTransparent(Color.White);
					return img;
				}
				else
					return null;
			}
		}

		/// <summary>
		/// Returns the root Component object that is placed in the IDesignerHost.Container.
		/// </summary>
		static public IComponent GetRootComponent(IComponent comp)
		{
			// Climbs out of nested containers through each container's Owner, so a component sited
			// inside another component's nested container resolves to the outer component.
			while (comp != null && comp.Site != null && comp.Site.Container is INestedContainer)
				comp = (comp.Site.Container as INestedContainer).Owner;

			// An unsited DataTable is replaced by its DataSet, which may have a site.
			if (comp != null && comp.Site == null)
			{
				DataTable table = comp as DataTable;
				if (table != null && table.DataSet != null)
					comp = table.DataSet;
			}

			// The designer host's RootComponent is returned when there is one. Without it, the
			// container's first component is returned only if it is a ContainerControl or a type
			// named System.Web.UI.Page; otherwise the result is null.
			if (comp != null && comp.Site != null)
			{
				System.ComponentModel.Design.IDesignerHost host = comp.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
				if (host != null && host.RootComponent != null)
					return host.RootComponent;
				else
				{
					if (comp.Site.Container.Components.Count == 0)
						return null;

					IComponent firstComp = comp.Site.Container.Components[0];
					if (firstComp is ContainerControl || firstComp.GetType().FullName == "System.Web.UI.Page")
						return firstComp;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a unique column mapping name with a specified prefix.
		/// </summary>
		static public string GetUniqueMappingName(System.Data.ITableMapping table, string name, bool sourceTables)
		{
			// Candidates run name, name1, name2 and so on. Each collision sets x to -1, so the
			// scan restarts and checks the new candidate against every mapping: with ID and ID1
			// present, the result is ID2. sourceTables selects SourceColumn, otherwise
			// DataSetColumn, and the comparison is case-sensitive.
			string ret = name;
			int i = 0;
			for (int x = 0; x < table.ColumnMappings.Count; x++)
			{
				System.Data.IColumnMapping mapping = (System.Data.IColumnMapping)((IList)table.ColumnMappings)[x];
				if ((sourceTables ? mapping.SourceColumn : mapping.DataSetColumn) == ret)
				{
					ret = name + (++i).ToString();
					x = -1;
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns a unique DataColumn name with a specified prefix.
		/// </summary>
		static public string GetUniqueColumnName(System.Data.DataTable table, string name)
		{
			// Uses the same restart scheme as GetUniqueMappingName over the column names: with
			// columns Name and Name1 present, the result is Name2.
			int i = 0;
			string ret = name;
			for (int x = 0; x < table.Columns.Count; x++)
				if (ret == table.Columns[x].ColumnName)
				{
					ret = name + (++i).ToString();
					x = -1;
				}
			return ret;
		}

		/// <summary>
		/// Returns a unique component name with a specified prefix.
		/// </summary>
		static public string GenerateUniqueComponentName(IDesignerHost designerHost, string prefix, bool useParamName)
		{
			if (designerHost == null)
				throw new ArgumentNullException("designerHost");

			// With useParamName, the bare prefix is tried first; otherwise numbering starts at 1.
			// For example, prefix cmd with cmd and cmd1 present yields cmd2. Every component must
			// be sited, because its Site.Name is read.
			int i = useParamName ? 0 : 1;
			for (int x = 0; x < designerHost.Container.Components.Count; x++)
				if (prefix + (i == 0 ? string.Empty : i.ToString()) == designerHost.Container.Components[x].Site.Name)
				{
					i++;
					x = -1;
				}
			return prefix + (i == 0 ? string.Empty : i.ToString());
		}

		/// <summary>
		/// Clears all of the table's own constraints. If the table belongs to a DataSet, it then
		/// removes each relation where the table is the parent and each foreign key, in any table,
		/// whose related table is this one.
		/// </summary>
		static public void RemoveTableRelations(DataTable table)
		{
			table.Constraints.Clear();
			if (table.DataSet == null)
				return;

			// After each RemoveAt, both loops below step their index back so that the item shifted
			// into the removed slot is still examined.
			DataSet ds = table.DataSet;

			//parent constraits for the table
			for (int i = 0; i < ds.Relations.Count; i++)
				if (ds.Relations[i].ParentTable == table)
				{
					ds.Relations.RemoveAt(i);
					i--;
				}

			//child constraits for the table
			for (int i = 0; i < ds.Tables.Count; i++)
				for (int cnt = 0; cnt < ds.Tables[i].Constraints.Count; cnt++)
					if (ds.Tables[i].Constraints[cnt] is ForeignKeyConstraint)
						if (((ForeignKeyConstraint)ds.Tables[i].Constraints[cnt]).RelatedTable == table)
							ds.Tables[i].Constraints.RemoveAt(cnt--);
		}



		#endregion

		#region Designer version

		/// <summary>
		/// Filled lazily by the properties below. Outside devenv.exe and wdexpress.exe,
		/// designerVersion stays UnKnown and frameworkVersion stays null, so detection runs again
		/// on each read.
		/// </summary>
		static VsVersion designerVersion = VsVersion.UnKnown;
		static string frameworkVersion = null;
		static Version frameworkProductVersion;

		static public VsVersion IdeVersion
		{
			get
			{
				if (designerVersion == VsVersion.UnKnown)
					designerVersion = DetectIdeVersion();

				return designerVersion;
			}
		}

		static public string ProductVersionText
		{
			get
			{
				// ProductVersionText and ProductVersionNumber call DetectIdeVersion only for its
				// side effect of setting these fields, and ignore its return value.
				if (frameworkVersion == null)
					DetectIdeVersion();

				return frameworkVersion;
			}
		}

		static public Version ProductVersionNumber
		{
			get
			{
				if (frameworkVersion == null)
					DetectIdeVersion();

				return frameworkProductVersion;
			}
		}

		/// <summary>
		/// Reads the main module's file version info only when the process is devenv.exe or
		/// wdexpress.exe, then matches the ProductVersion prefix to a VsVersion: 16.11.5 gives
		/// VS2019. An unmatched prefix gives UnKnown.
		/// </summary>
		static public VsVersion DetectIdeVersion()
		{
			string appPath;

			using (Process proc = Process.GetCurrentProcess())
			appPath = proc.MainModule.FileName;

			appPath = Path.GetFileName(appPath).ToLowerInvariant();

			if (appPath != "devenv.exe" && appPath != "wdexpress.exe")
				return VsVersion.UnKnown;

			FileVersionInfo fvi;
			using (Process proc = Process.GetCurrentProcess())
				fvi = proc.MainModule.FileVersionInfo;

			frameworkVersion = fvi.ProductVersion;
			try
			{
				// A ProductVersion that Version cannot parse is ignored, which leaves
				// ProductVersionNumber at its previous value (null if no parse has succeeded).
				frameworkProductVersion = new Version(frameworkVersion);
			}
			catch { }

			// Prefixes from 15 upward check the major number and a dot; older ones also include
			// the minor digits.
			if (fvi.ProductVersion.StartsWith("17."))
				return VsVersion.VS2022;
			if (fvi.ProductVersion.StartsWith("16."))
				return VsVersion.VS2019;
			if (fvi.ProductVersion.StartsWith("15."))
				return VsVersion.VS2017;
			if (fvi.ProductVersion.StartsWith("14.0"))
				return VsVersion.VS2015;
			if (fvi.ProductVersion.StartsWith("12.0"))
				return VsVersion.VS2013;
			if (fvi.ProductVersion.StartsWith("11.0"))
				return VsVersion.VS2012;
			if (fvi.ProductVersion.StartsWith("10.0"))
				return VsVersion.VS2010;
			if (fvi.ProductVersion.StartsWith("9.0"))
				return VsVersion.VS2008;
			if (fvi.ProductVersion.StartsWith("8.0"))
				return VsVersion.VS2005;
			if (fvi.ProductVersion.StartsWith("7.10"))
				return VsVersion.VSNET2003;
			if (fvi.ProductVersion.StartsWith("7.00"))
				return VsVersion.VSNET2002;

			return VsVersion.UnKnown;
		}

		/// <summary>
		/// Splits the integer into its bytes in machine order and builds Version(0, byte 2, byte 0,
		/// byte 1); the highest byte is unused. On a little-endian machine, 0x00030201 gives bytes
		/// 1, 2, 3, 0 and therefore Version 0.3.1.2.
		/// </summary>
		static public Version DecodeVersion(int releaseNumber)
		{
			byte[] bytes = BitConverter.GetBytes(releaseNumber);
			return new Version(0, bytes[2], bytes[0], bytes[1]);
		}

		#endregion

		/// <summary>
		/// Works like GetEmbeddedBitmap, but for the design assembly loaded by its simple name;
		/// Assembly.Load throws if that assembly cannot be found.
		/// </summary>
		static public Bitmap GetDesignBitmap(string name)
		{
			Assembly devartDataDesignAssembly = Assembly.Load("Devart.Data.Design");
			string fullPictureName = GetAssemblyBaseName(devartDataDesignAssembly) + "." + name;
			Stream unboundBitmapStream = devartDataDesignAssembly.GetManifestResourceStream(fullPictureName);
			if (unboundBitmapStream != null)
			{
				Bitmap retBitmap = new Bitmap(unboundBitmapStream);
				retBitmap.MakeTransparent(Color.White);
				return retBitmap;
			}
			else
				return null;
		}

		/// <summary>
		/// Returns an assembly icon. If no icon has been found, returns null.
		/// </summary>
		static public Bitmap GetEmbeddedBitmap(Assembly asm, string name)
		{
			string fullPictureName = GetAssemblyBaseName(asm) + "." + name;
			Stream unboundBitmapStream = asm.GetManifestResourceStream(fullPictureName);
			if (unboundBitmapStream != null)
			{
				Bitmap retBitmap = new Bitmap(unboundBitmapStream);
				retBitmap.MakeTransparent(Color.White);
				return retBitmap;
			}
			else
				return null;
		}

		static public string GetAssemblyBaseName(Assembly asm)
		{
			// Takes the simple name before the first comma of FullName, removes every "CF.", then
			// strips one trailing ".17" or ".14": "Foo.CF.Design.17, Version=..." becomes
			// Foo.Design.
			string ret = asm.FullName.Substring(0, asm.FullName.IndexOf(","));
			ret = ret.Replace("CF.", "");
			if (ret.EndsWith(".17"))
				ret = ret.Substring(0, ret.Length - ".17".Length);
			else
				if (ret.EndsWith(".14"))
					ret = ret.Substring(0, ret.Length - ".14".Length);

			return ret;
		}

		/// <summary>
		/// Returns true if a specified component has a GeneratedCodeAttribute applied.
		/// </summary>
		static public bool IsGeneratedComponent(IComponent component)
		{
			// inherit is false, so an attribute declared only on a base class does not count.
			object[] codeAttributes = component.GetType().GetCustomAttributes(typeof(GeneratedCodeAttribute), false);
			return codeAttributes != null && codeAttributes.Length > 0;
		}

		/// <summary>
		/// Returns a C# identifier for the specified name.
		/// </summary>
		static public string SanitizeIdentifier(string name)
		{
			// Replaces characters one for one, so the length is kept. The first character must be
			// a letter and later ones letters or digits: "1st name" becomes _st_name. An empty
			// name gives an empty string.
			char[] nameChars = name.ToCharArray();
			for (int i = 0; i < nameChars.Length; i++)
				if (i == 0 ? !char.IsLetter(nameChars[i]) : !char.IsLetterOrDigit(nameChars[i]))
					nameChars[i] = '_';
			return new string(nameChars);
		}

		/// <summary>
		/// Returns true if the obj object is included in the collection; otherwize returns false;
		/// </summary>
		static public bool ContainsReference(IEnumerable coll, object obj)
		{
			// Compares with == on object, which tests reference identity, so two equal boxed
			// values or separately built equal strings do not match.
			foreach (object it in coll)
				if (it == obj)
					return true;
			return false;
		}

		/// <summary>
		/// Returns a RichTextBox with word wrap off and a Cut, Copy and Paste context menu. Each
		/// item's Tag holds the box, so the shared static click handlers know which box to act on.
		/// </summary>
		static public Control CreateRichTextBoxMenu()
		{
			RichTextBox control = new RichTextBox();
			control.WordWrap = false;
			System.Windows.Forms.ToolStripMenuItem miCut = new System.Windows.Forms.ToolStripMenuItem();
			System.Windows.Forms.ToolStripMenuItem miCopy = new System.Windows.Forms.ToolStripMenuItem();
			System.Windows.Forms.ToolStripMenuItem miPast = new System.Windows.Forms.ToolStripMenuItem();
			miCut.Tag = control;
			miCopy.Tag = control;
			miPast.Tag = control;
			System.Windows.Forms.ContextMenuStrip cms = new System.Windows.Forms.ContextMenuStrip();
			// The order Cut, Copy, Paste matters, because cms_Opening reaches the Paste item as
			// Items[2].
			cms.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			miCut,
			miCopy,
			miPast});
			cms.Name = "contextMenuStrip1";
			cms.Size = new System.Drawing.Size(153, 92);
			cms.RenderMode = ToolStripRenderMode.System;
			cms.ShowImageMargin = false;
			cms.Opening += new System.ComponentModel.CancelEventHandler(cms_Opening);
			// 
			// miCut
			// 
			miCut.Name = "miCut";
			miCut.Size = new System.Drawing.Size(152, 17);
			miCut.Text = "Cut";
			miCut.Click += new System.EventHandler(miCut_Click);
			// 
			// miCopy
			// 
			miCopy.Name = "miCopy";
			miCopy.Size = new System.Drawing.Size(152, 17);
			miCopy.Text = "Copy";
			miCopy.Click += new System.EventHandler(miCopy_Click);
			// 
			// miPast
			// 
			miPast.Name = "miPast";
			miPast.Size = new System.Drawing.Size(152, 17);
			miPast.Text = "Paste";
			miPast.Click += new System.EventHandler(miPast_Click);
			// 
			// cms
			// 
			control.ContextMenuStrip = cms;
			return control;
		}

		static void miCut_Click(object sender, EventArgs e)
		{
			(((System.Windows.Forms.ToolStripMenuItem)sender).Tag as RichTextBox).Cut();
		}

		static void miCopy_Click(object sender, EventArgs e)
		{
			(((System.Windows.Forms.ToolStripMenuItem)sender).Tag as RichTextBox).Copy();
		}

		static void miPast_Click(object sender, EventArgs e)
		{
			(((System.Windows.Forms.ToolStripMenuItem)sender).Tag as RichTextBox).Paste();
		}

		/// <summary>
		/// Runs each time the menu opens and enables Paste only when the clipboard holds text.
		/// </summary>
		static void cms_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			((System.Windows.Forms.ContextMenuStrip)sender).Items[2].Enabled = Clipboard.ContainsText();
		}
		
		/// <summary>
		/// Maps the IDE version to its help catalog key under HKLM; VS2017 and VS2019 share one
		/// key, and other versions return false. It then reads LocationPath, expands environment
		/// variables and searches the ContentStore folder's installedBooks.*.xml files. A match
		/// needs the fixed vendor name, a product name starting with hostAssemblyName and a display
		/// name equal to keyword.
		/// </summary>
		static public bool IsHelpCatalogInstalled(VsVersion ideVersion, string hostAssemblyName, string keyword)
		{
			string rootKey = null;
			switch (ideVersion)
			{
				case VsVersion.VS2012:
					rootKey = @"SOFTWARE\Microsoft\Help\v2.0\Catalogs\VisualStudio11";
					break;
				case VsVersion.VS2013:
					rootKey = @"SOFTWARE\Microsoft\Help\v2.1\Catalogs\VisualStudio12";
					break;
				case VsVersion.VS2015:
					rootKey = @"SOFTWARE\Microsoft\Help\v2.2\Catalogs\VisualStudio14";
					break;
				case VsVersion.VS2017:
				case VsVersion.VS2019:
					rootKey = @"SOFTWARE\Microsoft\Help\v2.3\Catalogs\VisualStudio15";
					break;
				default:
					return false;
			}

			RegistryKey catalogKey = Registry.LocalMachine.OpenSubKey(rootKey);
			if (catalogKey != null)
			{
				// The value is read without expansion and expanded below; the "" default makes a
				// missing value fall through to false.
				string contentStorePath = (string)catalogKey.GetValue(
												  "LocationPath",
												  "",
												  RegistryValueOptions.DoNotExpandEnvironmentNames);
				catalogKey.Close();

				if (!string.IsNullOrEmpty(contentStorePath))
				{
					contentStorePath = Path.Combine(Environment.ExpandEnvironmentVariables(contentStorePath),
						"ContentStore");

					if (Directory.Exists(contentStorePath))
					{
						foreach (string bookMetadataFile in Directory.GetFiles(contentStorePath,
							"installedBooks.*.xml"))
						{
							XmlDocument bookMetadata = new XmlDocument();
							// A null XmlResolver keeps Load from fetching external DTDs or
							// entities that the file references.
							bookMetadata.XmlResolver = null;
							bookMetadata.Load(bookMetadataFile);
							// The first file containing a matching book returns true; a missing
							// key, folder or match ends in false.
							if (bookMetadata.DocumentElement.SelectSingleNode(
								string.Format("//book-list/book[@vendorname='Devart' and starts-with(@productname, '{0}') and @displayname='{1}']",
								hostAssemblyName, keyword)) != null)
								return true;

						}
					}
				}
			}
			return false;
		}
	}
}
