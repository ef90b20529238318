/*
 * Static design-time helpers for Devart components. They detect which IDE process hosts the code
 * and its product version, and read the REG_KEY string from an assembly's embedded
 * Strings.resources. They also save and restore window and rectangle bounds under a registry key,
 * generate unique component, column and mapping names, load embedded bitmaps and probe installed
 * help catalogs. Detection results are cached in private static fields whose sentinel values mean
 * not yet detected. Embedded resources are found by prefixing a resource name with
 * GetAssemblyBaseName's trimmed assembly name. The Save methods write the same
 * Left/Top/Width/Height values that the Restore methods read back.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Data;
using Devart.Common;

namespace Devart.Common.Design
{
  internal class DesignHelpers
  {
    /// <summary>
    /// Cache for GetCachedRegKey; empty means not yet read, so an absent or empty REG_KEY resource
    /// makes every call read the resources again.
    /// </summary>
    private static string regKey = string.Empty;
    /// <summary>
    /// Direct serves as the not-yet-detected value for GetIdeHost; a process matching none of its
    /// names keeps it, so detection repeats on each call.
    /// </summary>
    private static LinkSourceKind ideVersion = LinkSourceKind.Direct;
    /// <summary>
    /// Default means not detected; CurrentVsVersion re-runs DetectVsVersion while it stays Default,
    /// which includes every call outside the recognised host processes.
    /// </summary>
    private static ColumnBindingKind ideType = ColumnBindingKind.Default;
    /// <summary>
    /// Set only by DetectVsVersion once the host is devenv.exe or wdexpress.exe; while null,
    /// ProductVersionString and ProductVersionObject retry detection.
    /// </summary>
    private static string ideVersionString;
	/// <summary>
	/// Parsed from ideVersionString; stays null when the product version is not a string Version
	/// can parse.
	/// </summary>
	private static Version fullIdeVersion;

		/// <summary>
		/// Bit flags for RestoreFormPlacement; combine both to restore position and size, as
		/// RestoreFormPlacementDefault does.
		/// </summary>
		[Flags]
		public enum RestoreFlags
		{
			/// <summary>
			/// Persist location
			/// </summary>
			Position = 1,
			/// <summary>
			/// Persist size
			/// </summary>
			Size = 2
		}

		/// <summary>
		/// Classifies the host by the lower-cased file name of the current process's main module:
		/// the listed Visual Studio executables give Child, bds.exe gives Parent, anything else
		/// returns Direct. A match is cached in ideVersion.
		/// </summary>
		static public LinkSourceKind GetIdeHost()
		{
			if (ideVersion == LinkSourceKind.Direct)
			{
				string localName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).ToLower(System.Globalization.CultureInfo.InvariantCulture);

				switch (localName)
				{
					case "devenv.exe":
					case "wdexpress.exe":
					case "vcsexpress.exe":
					case "vcppexpress.exe":
					case "vbexpress.exe":
					case "vwdexpress.exe":
						ideVersion = LinkSourceKind.Child;
						break;
					case "bds.exe":
						ideVersion = LinkSourceKind.Parent;
						break;
				}
			}
			return ideVersion;
		}

		/// <summary>
		/// Reads REG_KEY from Strings.resources embedded in this class's own assembly, because
		/// GetCallerResourceStream resolves the assembly of the method calling it. The first
		/// non-empty value found stays cached in regKey.
		/// </summary>
		static public string GetCachedRegKey()
		{
			if (regKey == null || regKey == string.Empty)
			{
				ResourceReader resourceReader = new ResourceReader(GetCallerResourceStream("Strings.resources"));
				foreach (DictionaryEntry resource in resourceReader)
				{
					if ((string)resource.Key == "REG_KEY")
					{
						regKey = (string)resource.Value;
						break;
					}
				}
				resourceReader.Close();
			}
			return regKey;
		}

		/// <summary>
		/// Same lookup as GetCachedRegKey, but against the assembly declaring the caller's runtime
		/// type and without caching; returns an empty string when no REG_KEY entry exists.
		/// </summary>
		static public string ReadRegKeyFromCaller(object caller)
		{
			if (caller == null)
				throw new ArgumentNullException("caller");

			string result = string.Empty;
			ResourceReader resourceReader = new ResourceReader(GetAssemblyResourceStream(caller.GetType().Assembly, "Strings.resources"));
			try
			{
				foreach (DictionaryEntry resource in resourceReader)
				{
					if ((string)resource.Key == "REG_KEY")
					{
						result = (string)resource.Value;
						break;
					}
				}
			}
			finally
			{
				resourceReader.Close();
			}
			return result;
		}

		/// <summary>
		/// The resource name is the trimmed assembly base name, a dot, then resourceName;
		/// GetManifestResourceStream returns null when no such resource is embedded.
		/// </summary>
		static public Stream GetCallerResourceStream(string resourceName)
		{
			Assembly assembly = Assembly.GetCallingAssembly();
			string assemblyName = GetAssemblyBaseName(assembly);
			return assembly.GetManifestResourceStream(assemblyName + "." + resourceName);
		}

		static public Stream GetAssemblyResourceStream(Assembly assembly, string resourceName)
		{
			string assemblyName = GetAssemblyBaseName(assembly);
			return assembly.GetManifestResourceStream(assemblyName + "." + resourceName);
		}

		/// <summary>
		/// Writes Left, Top, Width, Height and State into the section subkey, creating it if
		/// needed. When the form is minimized or maximized its own bounds are not its restored
		/// ones, so the normal-position rectangle is read through GetWindowPlacement instead. A
		/// minimized form is stored with State Normal.
		/// </summary>
		static public void SaveFormPlacement(Microsoft.Win32.RegistryKey rootKey, string section, Form form)
		{
			Microsoft.Win32.RegistryKey regKey = rootKey.CreateSubKey(section);
			if (form.WindowState != FormWindowState.Normal)
			{
				NativeMethods.WINDOWPLACEMENT wp;
				// The struct must be fully assigned before it can be passed by ref, and length has
				// to hold the struct size for the native call.
				wp.length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
				wp.flags = 0;
				wp.showCmd = 0;
				wp.ptMinPosition_x = 0;
				wp.ptMinPosition_y = 0;
				wp.ptMaxPosition_x = 0;
				wp.ptMaxPosition_y = 0;
				wp.rcNormalPosition_left = 0;
				wp.rcNormalPosition_top = 0;
				wp.rcNormalPosition_right = 0;
				wp.rcNormalPosition_bottom = 0;
				UnsafeNativeMethods.GetWindowPlacement(form.Handle, ref wp);
				regKey.SetValue("Left", wp.rcNormalPosition_left);
				regKey.SetValue("Top", wp.rcNormalPosition_top);
				// The native rectangle is given by edges, so width and height are derived: left
				// 100 and right 900 give Width 800.
				regKey.SetValue("Width", wp.rcNormalPosition_right - wp.rcNormalPosition_left);
				regKey.SetValue("Height", wp.rcNormalPosition_bottom - wp.rcNormalPosition_top);
			}
			else
			{
				regKey.SetValue("Left", form.Left);
				regKey.SetValue("Top", form.Top);
				regKey.SetValue("Width", form.Width);
				regKey.SetValue("Height", form.Height);
			}
			if (form.WindowState == FormWindowState.Maximized)
				regKey.SetValue("State", (int)FormWindowState.Maximized);
			else
				regKey.SetValue("State", (int)FormWindowState.Normal);

			regKey.Close();
		}

		static public void SaveRectangle(Microsoft.Win32.RegistryKey rootKey, string section, Rectangle rect)
		{
			Microsoft.Win32.RegistryKey regKey = rootKey.CreateSubKey(section);
			regKey.SetValue("Left", rect.Left);
			regKey.SetValue("Top", rect.Top);
			regKey.SetValue("Width", rect.Width);
			regKey.SetValue("Height", rect.Height);
			regKey.Close();
		}

		/// <summary>
		/// Restores what SaveFormPlacement wrote. Missing Left or Top centres the form on its
		/// parent instead. Size and window state are applied only to borderless or sizable forms,
		/// so fixed-border forms keep their designed size.
		/// </summary>
		static public void RestoreFormPlacement(Microsoft.Win32.RegistryKey rootKey, string section, Form form, RestoreFlags persistRectangle)
		{
			Microsoft.Win32.RegistryKey regKey = rootKey.OpenSubKey(section);
			if (regKey != null)
			{
				if (regKey.GetValue("Left") == null || regKey.GetValue("Top") == null)
					form.StartPosition = FormStartPosition.CenterParent;
				else if ((persistRectangle & RestoreFlags.Position) == RestoreFlags.Position)
				{
					form.Left = (int)regKey.GetValue("Left", form.Left);
					form.Top = (int)regKey.GetValue("Top", form.Top);
				}

				if ((persistRectangle & RestoreFlags.Size) == RestoreFlags.Size)
				{
					if (form.FormBorderStyle == FormBorderStyle.None || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
					{
						form.WindowState = (FormWindowState)regKey.GetValue("State", form.WindowState);
						form.Width = (int)regKey.GetValue("Width", form.Width);
						form.Height = (int)regKey.GetValue("Height", form.Height);
					}
				}

				// Tests a strip along the top of the form, as tall as the form minus its client
				// area, against the primary screen. A form at Left -795 and 800 wide overlaps by 5
				// pixels, under 10, so it is moved to 0,0; no overlap at all gives an empty
				// intersection and the same move.
				Rectangle redRect = new Rectangle(form.Left, form.Top, form.Width, form.Height - form.ClientSize.Height);
				redRect.Intersect(Screen.PrimaryScreen.Bounds);
				if (redRect.Width < 10 || redRect.Height == 0)
					form.Location = new Point(0, 0);
				regKey.Close();
			}
			else
			{
				// With no saved section, position restore falls back to centring on the parent;
				// size stays as designed.
				if ((persistRectangle & RestoreFlags.Position) == RestoreFlags.Position)
					form.StartPosition = FormStartPosition.CenterParent;
			}
		}

		static public void RestoreFormPlacementDefault(Microsoft.Win32.RegistryKey rootKey, string section, Form form)
		{
			RestoreFormPlacement(rootKey, section, form, RestoreFlags.Position | RestoreFlags.Size);
		}

		/// <summary>
		/// Reads the rectangle written by SaveRectangle, keeping each field's current value when
		/// its registry value is absent.
		/// </summary>
		static public void RestoreRectangle(Microsoft.Win32.RegistryKey rootKey, string section, ref Rectangle rect)
		{
			Microsoft.Win32.RegistryKey regKey = rootKey.OpenSubKey(section);
			if (regKey != null)
			{
				rect.X = (int)regKey.GetValue("Left", rect.Left);
				rect.Y = (int)regKey.GetValue("Top", rect.Top);
				rect.Width = (int)regKey.GetValue("Width", rect.Width);
				rect.Height = (int)regKey.GetValue("Height", rect.Height);

				// The whole saved rectangle is intersected with the primary screen.
				Rectangle redRect = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
				redRect.Intersect(Screen.PrimaryScreen.Bounds);
				// Only the location is reset; the saved size is kept even when it is larger than
				// the screen.
				if (redRect.Width < 10 || redRect.Height == 0)
					rect.Location = new Point(0, 0);
				regKey.Close();
			}
		}

		/// <summary>
		/// Takes the runtime type name up to its first occurrence of Command and lower-cases the
		/// first character, so FooCommandBar yields foo. The name must contain Command after at
		/// least one character, or Substring and the [0] index have nothing to work on.
		/// </summary>
		static public string GetCommandName(object control)
		{
			string controlName = control.GetType().Name;
			controlName = controlName.Substring(0, controlName.IndexOf("Command"));
			controlName = char.ToLower(controlName[0], System.Globalization.CultureInfo.InvariantCulture) + controlName.Substring(1);
			return controlName;
		}

		/// <summary>
		/// Finds DesignTimeVisible through TypeDescriptor, so a property supplied by a type
		/// description provider also counts; null components and types without the property are
		/// ignored.
		/// </summary>
		static public void SetDesignTimeVisible(object component, bool visible)
		{
			if (component != null)
			{
				PropertyDescriptor designTimeVisibleProp = TypeDescriptor.GetProperties(component.GetType()).Find("DesignTimeVisible", false);
				if (designTimeVisibleProp != null)
					designTimeVisibleProp.SetValue(component, visible);
			}
		}

		/// <summary>
		/// Appends 1, 2, 3 and so on to name until the designer container holds no component with
		/// that name; the bare name itself is never returned.
		/// </summary>
		static public string GenerateUniqueName(string name, IDesignerHost designerHost)
		{
			int i = 1;
			string componentName;
			do
			{
				componentName = name + i.ToString();
				i++;
			}
			while (designerHost.Container.Components[componentName] != null);
			return componentName;
		}

		/// <summary>
		/// Prefers the bitmap of the component type's toolbox item; without one, falls back to the
		/// None.bmp resource of the calling assembly with white made transparent, or null if that
		/// resource is absent.
		/// </summary>
		static public Bitmap GetToolboxBitmap(Type componentType)
		{
			ToolboxItem toolItem = null;
			if (componentType != null)
				toolItem = ToolboxService.GetToolboxItem(componentType);
			if (toolItem != null)
				return toolItem.Bitmap;
			else
			{
				Assembly designAsm = Assembly.GetCallingAssembly();
				string assemblyName = GetAssemblyBaseName(designAsm);
				string resName = assemblyName + ".None.bmp";
				Stream stream = designAsm.GetManifestResourceStream(resName);
				if (stream != null)
				{
					Bitmap bmp = new Bitmap(stream);
					bmp.MakeTransparent(Color.White);
					return bmp;
				}
			}
			return null;
		}

		/// <summary>
		/// Climbs from nested containers to their owners, maps an unsited DataTable to its DataSet,
		/// then asks the designer host for its root component. Without a host root, the container's
		/// first component is returned only if it is a ContainerControl or a System.Web.UI.Page;
		/// otherwise the result is null.
		/// </summary>
		static public IComponent GetRootComponent(IComponent component)
		{
			while (component != null && component.Site != null && component.Site.Container is INestedContainer)
				component = ((INestedContainer)component.Site.Container).Owner;

			if (component != null && component.Site == null)
			{
				System.Data.DataTable table = component as DataTable;
				if (table != null && table.DataSet != null)
					component = table.DataSet;
			}

			if (component != null && component.Site != null)
			{
				IDesignerHost designerHost = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (designerHost == null || designerHost.RootComponent == null)
				{
					if (component.Site.Container.Components.Count == 0)
						return null;
					IComponent c = component.Site.Container.Components[0];
					if (c is ContainerControl || c.GetType().FullName == "System.Web.UI.Page")
						return c;
				}
				else
					return designerHost.RootComponent;
			}
			return null;
		}

		/// <summary>
		/// Adds the smallest numeric suffix that collides with no SourceColumn (bSource true) or
		/// DataSetColumn (bSource false). Resetting i to -1 restarts the scan after each rename, so
		/// with Id and Id1 present, Id becomes Id1 and then Id2.
		/// </summary>
		static public string GetUniqueColumnMappingName(ITableMapping collection, string name, bool bSource)
		{
			string columnName = name;
			int startNumberIndex = 0;
			for (int i = 0; i < collection.ColumnMappings.Count; i++)
			{
				IColumnMapping mapping = (IColumnMapping)((IList)collection.ColumnMappings)[i];
				if (columnName == (bSource ? mapping.SourceColumn : mapping.DataSetColumn))
				{
					columnName = name + (++startNumberIndex).ToString();
					i = -1;
				}
			}
			return columnName;
		}

		/// <summary>
		/// Same restart-on-collision scheme as GetUniqueColumnMappingName, over the table's column
		/// names; name itself comes back unchanged when it is free.
		/// </summary>
		static public string GetUniqueColumnName(DataTable collection, string name)
		{
			int startNumberIndex = 0;
			string columnName = name;
			for (int i = 0; i < collection.Columns.Count; i++)
			{
				if (columnName == collection.Columns[i].ColumnName)
				{
					columnName = name + (++startNumberIndex).ToString();
					i = -1;
				}
			}
			return columnName;
		}

		/// <summary>
		/// With zero true the bare name is tried first, otherwise suffixes start at 1. Each
		/// collision bumps the suffix and restarts the scan over the Site.Name of each component,
		/// so the container's components are expected to be sited.
		/// </summary>
		static public string GetUniqueComponentName(IDesignerHost designerHost, string newName, bool zero)
		{
			if (designerHost == null)
				throw new ArgumentNullException("designerHost");

			int num1 = zero ? 0 : 1;
			for (int i = 0; i < designerHost.Container.Components.Count; i++)
			{
				if (newName + (num1 == 0 ? string.Empty : num1.ToString()) == designerHost.Container.Components[i].Site.Name)
				{
					num1++;
					i = -1;
				}
			}
			return newName + (num1 == 0 ? string.Empty : num1.ToString());
		}

		/// <summary>
		/// Detaches dataTable: clears its own constraints, removes relations where it is the
		/// parent, and removes foreign keys in any table of the DataSet that reference it. Indexes
		/// step back after each RemoveAt so the element shifted into the freed slot is still
		/// checked.
		/// </summary>
		static public void RemoveTableRelations(DataTable dataTable)
		{
			dataTable.Constraints.Clear();
			if (dataTable.DataSet == null)
				return;

			DataSet dataSet = dataTable.DataSet;
			for (int i = 0; i < dataSet.Relations.Count; i++)
			{
				if ((dataSet.Relations[i].ParentTable == dataTable))
				{
					dataSet.Relations.RemoveAt(i);
					i--;
				}
			}
			for (int i = 0; i < dataSet.Tables.Count; i++)
			{
				for (int c = 0; c < dataSet.Tables[i].Constraints.Count; c++)
				{
					if (dataSet.Tables[i].Constraints[c] is ForeignKeyConstraint && ((ForeignKeyConstraint)dataSet.Tables[i].Constraints[c]).RelatedTable == dataTable)
						dataSet.Tables[i].Constraints.RemoveAt(c--);
				}
			}
		}

		/// <summary>
		/// Detects once and caches the result in ideType, unless detection returned Default.
		/// </summary>
		static public ColumnBindingKind CurrentVsVersion()
		{
			if (ideType == ColumnBindingKind.Default)
				ideType = DetectVsVersion();

			return ideType;
		}

		static public string ProductVersionString()
		{
			if (ideVersionString == null)
				DetectVsVersion();

			return ideVersionString;
		}

		/// <summary>
		/// Returns null when detection found no supported host or the version string did not parse.
		/// </summary>
		static public Version ProductVersionObject()
		{
			if (ideVersionString == null)
				DetectVsVersion();
			return fullIdeVersion;
		}

		/// <summary>
		/// Only devenv.exe and wdexpress.exe are inspected; other hosts give Default and leave the
		/// cached version fields unset. The product version prefix selects the result, e.g. a
		/// version beginning 15. gives Selection and one beginning 14.0 gives Lookup; unlisted
		/// prefixes give Default.
		/// </summary>
		static public ColumnBindingKind DetectVsVersion()
		{
			string localName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).ToLowerInvariant();
			if (localName != "devenv.exe" && localName != "wdexpress.exe")
			{
				return ColumnBindingKind.Default;
			}

			FileVersionInfo ideVersionInfo = Process.GetCurrentProcess().MainModule.FileVersionInfo;
			ideVersionString = ideVersionInfo.ProductVersion;
			// A string Version cannot parse leaves fullIdeVersion unset without affecting the
			// prefix classification below.
			try  {
				fullIdeVersion = new Version(ideVersionString);
			}
			catch { }

			if (ideVersionInfo.ProductVersion.StartsWith("17."))
				return ColumnBindingKind.Validation;
			else if (ideVersionInfo.ProductVersion.StartsWith("16."))
				return ColumnBindingKind.Format;
			else if (ideVersionInfo.ProductVersion.StartsWith("15."))
				return ColumnBindingKind.Selection;
			else if (ideVersionInfo.ProductVersion.StartsWith("14.0"))
				return ColumnBindingKind.Lookup;
			else if (ideVersionInfo.ProductVersion.StartsWith("12.0"))
				return ColumnBindingKind.ChildRelation;
			else if (ideVersionInfo.ProductVersion.StartsWith("11.0"))
				return ColumnBindingKind.ParentRelation;
			else if (ideVersionInfo.ProductVersion.StartsWith("10.0"))
				return ColumnBindingKind.Expression;
			else if (ideVersionInfo.ProductVersion.StartsWith("9.0"))
				return ColumnBindingKind.Label;
			else if (ideVersionInfo.ProductVersion.StartsWith("8.0"))
				return ColumnBindingKind.Value;
			else if (ideVersionInfo.ProductVersion.StartsWith("7.10"))
				return ColumnBindingKind.Tag;
			else if (ideVersionInfo.ProductVersion.StartsWith("7.00"))
				return ColumnBindingKind.Text;
			else
				return ColumnBindingKind.Default;
		}

		static public Version VersionFromInt(int major)
		{
			byte[] val = BitConverter.GetBytes(major);
			return new Version(0, val[2], val[0], val[1]);
		}

		static public Bitmap LoadDesignBitmap(string name)
		{
			Assembly designAsm = Assembly.Load("Devart.Data.Design");

			string assemblyName = GetAssemblyBaseName(designAsm);
			string resName = assemblyName + "." + name;
			Stream stream = designAsm.GetManifestResourceStream(resName);
			if (stream != null)
			{
				Bitmap bmp = new Bitmap(stream);
				bmp.MakeTransparent(Color.White);
				return bmp;
			}

			return null;
		}

		static public Bitmap LoadAssemblyBitmap(Assembly asm, string name)
		{
			string assemblyName = DesignHelpers.GetAssemblyBaseName(asm);
			string resName = assemblyName + "." + name;
			Stream stream = asm.GetManifestResourceStream(resName);
			if (stream != null)
			{
				Bitmap bmp = new Bitmap(stream);
				bmp.MakeTransparent(Color.White);
				return bmp;
			}

			return null;
		}

		/// <summary>
		/// Takes the simple name before the first comma of the full name, deletes every CF. in it,
		/// then strips one trailing .17 or .14; Devart.Data.Design.17 becomes Devart.Data.Design.
		/// </summary>
		static public string GetAssemblyBaseName(Assembly asm)
		{
			string assemblyName = asm.FullName.Substring(0, asm.FullName.IndexOf(","));
			assemblyName = assemblyName.Replace("CF.", "");

			if (assemblyName.EndsWith(".17"))
			{
				assemblyName = assemblyName.Substring(0, assemblyName.Length - ".17".Length);
			}
			else if (assemblyName.EndsWith(".14"))
			{
				assemblyName = assemblyName.Substring(0, assemblyName.Length - ".14".Length);
			}
			return assemblyName;
		}

		/// <summary>
		/// True only when the component's own type, not a base type, carries
		/// GeneratedCodeAttribute.
		/// </summary>
		static public bool IsGeneratedComponent(IComponent component)
		{
			object[] attrs = component.GetType().GetCustomAttributes(typeof(GeneratedCodeAttribute), false);
			return attrs != null && attrs.Length != 0;
		}

		/// <summary>
		/// Replaces each character that cannot appear at its position with an underscore and keeps
		/// the length, so 1st name becomes _st_name.
		/// </summary>
		static public string MakeValidIdentifier(string name)
		{
			char[] chars = name.ToCharArray();

			for (int i = 0; i < chars.Length; i++)
			{
				if ((i == 0) ? !char.IsLetter(chars[i]) : !char.IsLetterOrDigit(chars[i]))
					chars[i] = '_';
			}

			return new string(chars);
		}

		/// <summary>
		/// Compares with object ==, so only the same instance matches; two equal boxed values are
		/// distinct references and are not found.
		/// </summary>
		static public bool ContainsReference(IEnumerable enu, object obj)
		{
			IEnumerator ek = enu.GetEnumerator();
			while (ek.MoveNext())
			{
				if (ek.Current == obj)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a non-wrapping RichTextBox with a Cut/Copy/Paste context menu. Each item's Tag
		/// holds the text box, which its Click handler reads back.
		/// </summary>
		static public System.Windows.Forms.Control CreateContextMenuControl()
		{
			RichTextBox inputTxt = new RichTextBox();
			inputTxt.WordWrap = false;
			ToolStripMenuItem cmCopy = new System.Windows.Forms.ToolStripMenuItem();
			ToolStripMenuItem cmCut = new System.Windows.Forms.ToolStripMenuItem();
			ToolStripMenuItem cmPaste = new System.Windows.Forms.ToolStripMenuItem();
			cmCut.Tag = inputTxt;
			cmCopy.Tag = inputTxt;
			cmPaste.Tag = inputTxt;
			ContextMenuStrip contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
			contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				cmCut, cmCopy, cmPaste});
			contextMenuStrip.Name = "contextMenuStrip1";
			contextMenuStrip.Size = new System.Drawing.Size(153, 92);
			contextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			contextMenuStrip.ShowImageMargin = false;
			contextMenuStrip.Opening += (sender, e) =>
			{
				// Index 2 is Paste, given the Cut, Copy, Paste order passed to AddRange; the item
				// is enabled only while the clipboard holds text.
				ToolStripItem item = ((ContextMenuStrip)sender).Items[2] as ToolStripMenuItem;
				item.Enabled = Clipboard.ContainsText();
			};
			cmCut.Name = "miCut";
			cmCut.Size = new System.Drawing.Size(152, 17);
			cmCut.Text = "Cut";
			cmCut.Click += (sender, e) =>
			{
				ToolStripMenuItem item = sender as ToolStripMenuItem;
				RichTextBox txtBox = item.Tag as RichTextBox;
				txtBox.Cut();
			};
			cmCopy.Name = "miCopy";
			cmCopy.Size = new System.Drawing.Size(152, 17);
			cmCopy.Text = "Copy";
			cmCopy.Click += (sender, e) =>
			{
				ToolStripMenuItem item = sender as ToolStripMenuItem;
				RichTextBox txtBox = item.Tag as RichTextBox;
				txtBox.Copy();
			};
			cmPaste.Name = "miPast";
			cmPaste.Size = new System.Drawing.Size(152, 17);
			cmPaste.Text = "Paste";
			cmPaste.Click += (sender, e) =>
			{
				ToolStripMenuItem item = sender as ToolStripMenuItem;
				RichTextBox txtBox = item.Tag as RichTextBox;
				txtBox.Paste();
			};
			inputTxt.ContextMenuStrip = contextMenuStrip;
			return inputTxt;
		}

		#region SearchFiles
		/// <summary>
		/// Maps the IDE kind to a help catalog registry key, with Selection and Format sharing one
		/// key and any other kind returning false. It then searches each installedBooks.*.xml under
		/// the catalog's ContentStore folder for a Devart book whose product name starts with
		/// productname and whose display name equals displayname.
		/// </summary>
		static public bool IsHelpCatalogInstalled(ColumnBindingKind ideType, string productname, string displayname)
		{
			string vsPath = null;
			if (ideType == ColumnBindingKind.ParentRelation)
			{
				vsPath = "SOFTWARE\\Microsoft\\Help\\v2.0\\Catalogs\\VisualStudio11";
			}
			else if (ideType == ColumnBindingKind.ChildRelation)
			{
				vsPath = "SOFTWARE\\Microsoft\\Help\\v2.1\\Catalogs\\VisualStudio12";
			}
			else if (ideType == ColumnBindingKind.Lookup)
			{
				vsPath = "SOFTWARE\\Microsoft\\Help\\v2.2\\Catalogs\\VisualStudio14";
			}
			else if (ideType == ColumnBindingKind.Selection || ideType == ColumnBindingKind.Format)
			{
				vsPath = "SOFTWARE\\Microsoft\\Help\\v2.3\\Catalogs\\VisualStudio15";
			}
			else
			{
				return false;
			}

			Microsoft.Win32.RegistryKey vsLocalKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(vsPath);
			if (vsLocalKey != null)
			{
				// Read unexpanded so the environment variables in the stored path can be expanded
				// explicitly below.
				string libraryPath = (string)vsLocalKey.GetValue("LocationPath", "", Microsoft.Win32.RegistryValueOptions.DoNotExpandEnvironmentNames);
				vsLocalKey.Close();
				if (!string.IsNullOrEmpty(libraryPath))
				{
					libraryPath = Environment.ExpandEnvironmentVariables(libraryPath);
					libraryPath = Path.Combine(libraryPath, "ContentStore");
					if (Directory.Exists(libraryPath))
					{
						string[] files = Directory.GetFiles(libraryPath, "installedBooks.*.xml");
						foreach (string file in files)
						{
							XmlDocument document = new XmlDocument();
							// With no resolver, external DTDs and entities referenced by the file
							// are not fetched while loading.
							document.XmlResolver = null;
							document.Load(file);
							if (document.DocumentElement.SelectSingleNode(string.Format("//book-list/book[@vendorname='Devart' and starts-with(@productname, '{0}') and @displayname='{1}']", productname, displayname)) != null)
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}
		#endregion
	}
}
