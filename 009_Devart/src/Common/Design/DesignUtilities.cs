#if !NET_4_0 && !NET_3_5 && !NET_2_0
#undef CODE_CONTRACTS
#endif

using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;

using System.CodeDom;
using System.CodeDom.Compiler;

using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data.Common;
using System.IO;
using System.Resources;
using System.Collections;
using System.Drawing.Design;

using Microsoft.Win32;
using System.Diagnostics;

namespace Devart.Common.Design
{
	internal class DesignUtilities
	{
		private static string _regKey = string.Empty;
		private static DevEnvironmentKind _designStudio = DevEnvironmentKind.DotNet;
		public static DevEnvironmentKind GetDesignerKind()
		{
			if (_designStudio == DevEnvironmentKind.DotNet)
			{
				switch (System.IO.Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).ToLower(CultureInfo.InvariantCulture))
				{
					case "devenv.exe":
					case "wdexpress.exe":
					case "vcsexpress.exe":
					case "vcppexpress.exe":
					case "vbexpress.exe":
					case "vwdexpress.exe":
						_designStudio = DevEnvironmentKind.VisualStudio;
					break;

					case "bds.exe":
						_designStudio = DevEnvironmentKind.Borland;
					break;
				}
			}

			return _designStudio;
		}

		#region ProductVersion

		private static string _delphiProductVersion = null;
		private static Version _delphiProductVersionNumber = null;
		public static string GetProductVersionText()
		{
			if (_delphiProductVersion == null)
				DetectVisualStudioVersion();
			return _delphiProductVersion;
		}

		public static Version GetProductVersion()
		{
			if (_delphiProductVersion == null)
				DetectVisualStudioVersion();
			return _delphiProductVersionNumber;
		}

		#endregion

		public static string GetRegistryKeyName()
		{
			if (_regKey == null || _regKey == string.Empty)
			{
				ResourceReader resourceReader = new ResourceReader(GetResourceStream("Strings.resources"));
				IDictionaryEnumerator e = resourceReader.GetEnumerator();
				while (e.MoveNext())
				{
					if ((string)e.Key == "REG_KEY")
					{
						_regKey = (string)e.Value;
						break;
					}
				}
				resourceReader.Close();
			}
			return _regKey;
		}

		public static string ReadRegistryKeyName(object caller)
		{
			if (caller == null)
				throw new ArgumentNullException("caller");

			string result = string.Empty;

			ResourceReader resReader = new ResourceReader(DesignUtilities.GetAssemblyResourceStream(caller.GetType().Assembly, "Strings.resources"));
			try
			{
				foreach (DictionaryEntry de in resReader)
				{
					if ((string)de.Key == "REG_KEY")
					{
						result = (string)de.Value;
						break;
					}
				}
			}
			finally
			{
				resReader.Close();
			}
			return result;
		}

		public static Stream GetResourceStream(string resourceName)
		{
			Assembly assembly = Assembly.GetCallingAssembly();
			string nameSpace = GetAssemblyBaseName(assembly);
			return assembly.GetManifestResourceStream(nameSpace + "." + resourceName);
		}

		public static Stream GetAssemblyResourceStream(Assembly assembly, string resourceName)
		{
			string nameSpace = GetAssemblyBaseName(assembly);
			return assembly.GetManifestResourceStream(nameSpace + "." + resourceName);
		}

		public static void SaveFormPosition(RegistryKey key, string subKeyName, Form form)
		{
			RegistryKey subKey = key.CreateSubKey(subKeyName);

			if (form.WindowState != FormWindowState.Normal)
			{
                NativeMethods.WINDOWPLACEMENT windowPlacement = new NativeMethods.WINDOWPLACEMENT();
				windowPlacement.length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
				windowPlacement.flags = 0;
				windowPlacement.showCmd = 0;
				windowPlacement.ptMinPosition_x = 0;
				windowPlacement.ptMinPosition_y = 0;
				windowPlacement.ptMaxPosition_x = 0;
				windowPlacement.ptMaxPosition_y = 0;
				windowPlacement.rcNormalPosition_left = 0;
				windowPlacement.rcNormalPosition_top = 0;
				windowPlacement.rcNormalPosition_right = 0;
				windowPlacement.rcNormalPosition_bottom = 0;

                UnsafeNativeMethods.GetWindowPlacement(form.Handle, ref windowPlacement);

				subKey.SetValue("Left", windowPlacement.rcNormalPosition_left);
				subKey.SetValue("Top", windowPlacement.rcNormalPosition_top);
				subKey.SetValue("Width", windowPlacement.rcNormalPosition_right - windowPlacement.rcNormalPosition_left);
				subKey.SetValue("Height", windowPlacement.rcNormalPosition_bottom - windowPlacement.rcNormalPosition_top);
			}
			else
			{
				subKey.SetValue("Left", form.Left);
				subKey.SetValue("Top", form.Top);
				subKey.SetValue("Width", form.Width);
				subKey.SetValue("Height", form.Height);
			}
			
			if (form.WindowState == FormWindowState.Maximized)
				subKey.SetValue("State", (int)FormWindowState.Maximized);
			else
				subKey.SetValue("State", (int)FormWindowState.Normal);

			subKey.Close();
		}

		public static void SaveRectangle(RegistryKey key, string subKeyName, Rectangle bounds)
		{
			RegistryKey subKey = key.CreateSubKey(subKeyName);

			subKey.SetValue("Left", bounds.Left);
			subKey.SetValue("Top", bounds.Top);
			subKey.SetValue("Width", bounds.Width);
			subKey.SetValue("Height", bounds.Height);

			subKey.Close();
		}

		[Flags]
		public enum FormRestoreFlags
		{
			RestorePosition = 1 << 0,
			RestoreSize = 1 << 1,
		}

		public static void RestoreFormPosition(RegistryKey key, string subKeyName, Form form, FormRestoreFlags restoreOtions)
		{
			RegistryKey subKey = key.OpenSubKey(subKeyName);

			if (subKey != null)
			{
				if (subKey.GetValue("Left") == null || subKey.GetValue("Top") == null)
					form.StartPosition = FormStartPosition.CenterParent;
				else if ((restoreOtions & FormRestoreFlags.RestorePosition) != 0)
				{
					form.Left = (int)subKey.GetValue("Left", form.Left);
					form.Top = (int)subKey.GetValue("Top", form.Top);
				}

				if ((restoreOtions & FormRestoreFlags.RestoreSize) != 0)
				{
					if (form.FormBorderStyle == FormBorderStyle.None || form.FormBorderStyle == FormBorderStyle.Sizable ||
						form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
					{
						form.WindowState = (FormWindowState)subKey.GetValue("State", form.WindowState);
						form.Width = (int)subKey.GetValue("Width", form.Width);
						form.Height = (int)subKey.GetValue("Height", form.Height);
					}
				}


				Rectangle rect = new Rectangle(form.Left, form.Top, form.Width, form.Height - form.ClientSize.Height);
				rect.Intersect(Screen.PrimaryScreen.Bounds);
				if (rect.Width < 10 || rect.Height == 0)
				{
					form.Location = new Point(0, 0);
				}

				subKey.Close();
			}
			else
			{
				if ((restoreOtions & FormRestoreFlags.RestorePosition) != 0)
					form.StartPosition = FormStartPosition.CenterParent;
			}
		}

		public static void RestoreForm(RegistryKey key, string subKeyName, Form form)
		{
			RestoreFormPosition(key, subKeyName, form, FormRestoreFlags.RestorePosition | FormRestoreFlags.RestoreSize);
		}

		public static void RestoreRectangle(RegistryKey key, string subKeyName, ref Rectangle rectangle)
		{
			RegistryKey subKey = key.OpenSubKey(subKeyName);

			if (subKey != null)
			{
				rectangle.X = (int)subKey.GetValue("Left", rectangle.Left);
				rectangle.Y = (int)subKey.GetValue("Top", rectangle.Top);
				rectangle.Width = (int)subKey.GetValue("Width", rectangle.Width);
				rectangle.Height = (int)subKey.GetValue("Height", rectangle.Height);

				Rectangle rect = new Rectangle(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
				rect.Intersect(Screen.PrimaryScreen.Bounds);
				if (rect.Width < 10 || rect.Height == 0)
				{
					rectangle.Location = new Point(0, 0);
				}

				subKey.Close();
			}
		}

		public static string GetCommandName(object command)
		{
			string com = command.GetType().Name;
			com = com.Substring(0, com.IndexOf("Command"));
			com = char.ToLower(com[0], CultureInfo.InvariantCulture) + com.Substring(1);
			return com;
		}

		public static void SetDesignTimeVisible(object component, bool designTimeVisible)
		{
			if (component != null)
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(component.GetType()).Find("DesignTimeVisible", false);
				if (prop != null)
				{
					prop.SetValue(component, designTimeVisible);
				}
			}
		}

		public static string GenerateUniqueName(string prefix, IDesignerHost designerHost)
		{
			string defaultName;

			ComponentCollection components = designerHost.Container.Components;
			int i = 1;
			defaultName = prefix + i;
			while (components[defaultName] != null)
			{
				i++;
				defaultName = prefix + i;
			}

			return defaultName;
		}

		public static Bitmap GetToolboxBitmap(Type type)
		{
			ToolboxItem item = null;
			if (type != null)
			{
				item = ToolboxService.GetToolboxItem(type);
			}
			if (item != null)
			{
				return item.Bitmap;
			}
			else
			{
				Assembly resourcesDLL = Assembly.GetCallingAssembly();
				string resourceName = GetAssemblyBaseName(resourcesDLL) + ".None.bmp";
				Stream stream = resourcesDLL.GetManifestResourceStream(resourceName);
				if (stream != null)
				{
					Bitmap bmp = new Bitmap(stream);
					bmp.MakeTransparent(Color.White);
					return bmp;
				}
				else
				{
					return null;
				}
			}
		}

		public static IComponent FindRootComponent(IComponent component)
		{
			for (; component != null; )
			{
				if (component.Site == null || component.Site.Container is INestedContainer == false)
					break;

				INestedContainer container = (INestedContainer)component.Site.Container;
				component = container.Owner;
			}
			if (component != null && component.Site == null)
			{
				DataTable dataTable = component as DataTable;
				if (dataTable != null)
				{
					if (dataTable.DataSet != null)
						component = dataTable.DataSet;
				}
			}
			if (component != null && component.Site != null)
			{
				IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

				if (host == null || host.RootComponent == null)
				{
					if (component.Site.Container.Components.Count == 0)
						return null;
					IComponent first = component.Site.Container.Components[0];
					if (first is ContainerControl || first.GetType().FullName == "System.Web.UI.Page")
						return first;
				}
				else
				{
					return host.RootComponent;
				}
			}
			return null;
		}

		public static string GenerateColumnMappingName(ITableMapping tableMapping, string name, bool sourceMapping)
		{
			string result = name;
			int i = 0;
			for (int j = 0; j < tableMapping.ColumnMappings.Count; j++)
			{
				if ((sourceMapping ? ((IColumnMapping)tableMapping.ColumnMappings[j]).SourceColumn : ((IColumnMapping)tableMapping.ColumnMappings[j]).DataSetColumn) == result)
				{
					result = name + (++i).ToString();
					j = -1;
				}

			}
			return result;
		}

		public static string GenerateColumnName(DataTable table, string name)
		{
			int i = 0;
			string result = name;
			for (int j = 0; j < table.Columns.Count; j++)
			{
				if (result == (string)table.Columns[j].ColumnName)
				{
					result = name + (++i).ToString();
					j = -1;
				}
			}
			return result;
		}

		public static string GenerateComponentName(IDesignerHost designerHost, string name, bool unnumbered)
		{
			if (designerHost == null)
				throw new ArgumentNullException("designerHost");

			int i = unnumbered == true ? 0 : 1;

			for (int j = 0; j < designerHost.Container.Components.Count; j++)
			{
				if (name + (i == 0 ? string.Empty : i.ToString()) == designerHost.Container.Components[j].Site.Name)
				{
					i++;
					j = -1;
				}
			}

			return name + (i == 0 ? string.Empty : i.ToString());
		}

		public static void RemoveRelatedConstraints(DataTable table)
		{
			table.Constraints.Clear();

			if (table.DataSet == null) return;

			DataSet dataSet = table.DataSet;
			for (int count = 0; count < dataSet.Relations.Count; count++)
			{
				if (dataSet.Relations[count].ParentTable == table)
				{
					dataSet.Relations.RemoveAt(count);
					count--;
				}
			}
			for (int count = 0; count < dataSet.Tables.Count; count++)
			{
				for (int count2 = 0; count2 < dataSet.Tables[count].Constraints.Count; count2++)
				{
					if (dataSet.Tables[count].Constraints[count2] is ForeignKeyConstraint && ((ForeignKeyConstraint)dataSet.Tables[count].Constraints[count2]).RelatedTable == table)
					{
						dataSet.Tables[count].Constraints.RemoveAt(count2--);
					}
				}
			}
		}

		#region InitRootRegKey

		private static VisualStudioVersion _environments = VisualStudioVersion.None;
		public static VisualStudioVersion GetCachedVisualStudioVersion()
		{
			if (_environments == VisualStudioVersion.None)
				_environments = DetectVisualStudioVersion();
			return _environments;
		}

		public static VisualStudioVersion DetectVisualStudioVersion()
		{
			string mainModule = Process.GetCurrentProcess().MainModule.FileName;
			mainModule = System.IO.Path.GetFileName(mainModule).ToLowerInvariant();
			if (mainModule != "devenv.exe" && mainModule != "wdexpress.exe")
				return VisualStudioVersion.None;

			FileVersionInfo versionInfo = Process.GetCurrentProcess().MainModule.FileVersionInfo;

			_delphiProductVersion = versionInfo.ProductVersion;

			try
			{
				_delphiProductVersionNumber = new Version(_delphiProductVersion);
			}
			catch
			{
			}

			if (versionInfo.ProductVersion.StartsWith("17."))
			{
				return VisualStudioVersion.VisualStudio_17;
			}
			else if (versionInfo.ProductVersion.StartsWith("16."))
			{
				return VisualStudioVersion.VisualStudio_16;
			}
			else if (versionInfo.ProductVersion.StartsWith("15."))
			{
				return VisualStudioVersion.VisualStudio_15;
			}
			else if (versionInfo.ProductVersion.StartsWith("14.0"))
			{
				return VisualStudioVersion.VisualStudio_14;
			}
			else if (versionInfo.ProductVersion.StartsWith("12.0"))
			{
				return VisualStudioVersion.VisualStudio_12;
			}
			else if (versionInfo.ProductVersion.StartsWith("11.0"))
			{
				return VisualStudioVersion.VisualStudio_11;
			}
			else if (versionInfo.ProductVersion.StartsWith("10.0"))
			{
				return VisualStudioVersion.VisualStudio_10;
			}
			else if (versionInfo.ProductVersion.StartsWith("9.0"))
			{
				return VisualStudioVersion.VisualStudio_9;
			}
			else if (versionInfo.ProductVersion.StartsWith("8.0"))
			{
				return VisualStudioVersion.VisualStudio_8;
			}
			else if (versionInfo.ProductVersion.StartsWith("7.10"))
			{
				return VisualStudioVersion.VisualStudio_71;
			}
			else if (versionInfo.ProductVersion.StartsWith("7.00"))
			{
				return VisualStudioVersion.VisualStudio_7;
			}
			else
			{
				return VisualStudioVersion.None;
			}
		}

		#endregion

		public static Version VersionFromInt(int version)
		{
			byte[] bytes = BitConverter.GetBytes(version);
			return new Version(0, bytes[2], bytes[0], bytes[1]);
		}

		public static Bitmap LoadDesignBitmap(string file)
		{
			Assembly resourcesDLL = Assembly.Load("Devart.Data.Design");
			string resourceName = GetAssemblyBaseName(resourcesDLL) + "." + file;
			Stream stream = resourcesDLL.GetManifestResourceStream(resourceName);
			if (stream != null)
			{
				Bitmap bmp = new Bitmap(stream);
				bmp.MakeTransparent(Color.White);
				return bmp;
			}
			else
			{
				return null;
			}
		}

		public static Bitmap GetImageResource(Assembly assembly, string file)
		{
			string resourceName = GetAssemblyBaseName(assembly) + "." + file;
			Stream stream = assembly.GetManifestResourceStream(resourceName);
			if (stream != null)
			{
				Bitmap bmp = new Bitmap(stream);
				bmp.MakeTransparent(Color.White);
				return bmp;
			}
			else
			{
				return null;
			}
		}

		public static string GetAssemblyBaseName(Assembly assembly)
		{
			string shortName = assembly.FullName.Substring(0, assembly.FullName.IndexOf(","));
			shortName = shortName.Replace("CF.", "");
			if (shortName.EndsWith(".17"))
				shortName = shortName.Substring(0, shortName.Length - ".17".Length);
			else if (shortName.EndsWith(".14"))
				shortName = shortName.Substring(0, shortName.Length - ".14".Length);
			return shortName;
		}

		public static bool HasGeneratedCodeAttribute(IComponent component)
		{
			object[] attrs = component.GetType().GetCustomAttributes(typeof(GeneratedCodeAttribute), false);
			return attrs != null && attrs.Length > 0;
		}

		public static string SanitizeIdentifier(string identifier)
		{
			char[] ca = identifier.ToCharArray();
			for (int count = 0; count < ca.Length; count++)
			{
				if (count == 0 ? !char.IsLetter(ca[count]) : !char.IsLetterOrDigit(ca[count]))
				{
					ca[count] = '_';
				}
			}
			return new string(ca);
		}

		public static bool ContainsReference(IEnumerable array, object item)
		{
			foreach (object row in array)
			{
				if (row == item)
					return true;
			}
			return false;
		}

		public static Control CreateContextMenuControl()
		{
			RichTextBox txtFormulaText = new RichTextBox();
			txtFormulaText.WordWrap = false;
			ToolStripMenuItem cutMenu = new ToolStripMenuItem();
			ToolStripMenuItem copyMenu = new ToolStripMenuItem();
			ToolStripMenuItem pasteMenu = new ToolStripMenuItem();
			cutMenu.Tag = txtFormulaText;
			copyMenu.Tag = txtFormulaText;
			pasteMenu.Tag = txtFormulaText;

			ContextMenuStrip contextMenu = new ContextMenuStrip();
			contextMenu.Items.AddRange(new ToolStripItem[] { cutMenu, copyMenu, pasteMenu });
			contextMenu.Name = "contextMenuStrip1";
			contextMenu.Size = new System.Drawing.Size(153, 92);
			contextMenu.RenderMode = ToolStripRenderMode.System;
			contextMenu.ShowImageMargin = false;
			contextMenu.Opening += new CancelEventHandler(InitializeContextMenuPaste);

			cutMenu.Name = "miCut";
			cutMenu.Size = new System.Drawing.Size(152, 17);
			cutMenu.Text = "Cut";
			cutMenu.Click += new EventHandler(cutMenuClick);

			copyMenu.Name = "miCopy";
			copyMenu.Size = new System.Drawing.Size(152, 17);
			copyMenu.Text = "Copy";
			copyMenu.Click += new EventHandler(copyMenuClick);

			pasteMenu.Name = "miPast";
			pasteMenu.Size = new System.Drawing.Size(152, 17);
			pasteMenu.Text = "Paste";
			pasteMenu.Click += new EventHandler(pasteMenuClick);
			txtFormulaText.ContextMenuStrip = contextMenu;
			return txtFormulaText;
		}

		#region Private Methods

		private static void cutMenuClick(object sender, EventArgs e)
		{
			RichTextBox textBox = ((RichTextBox)((ToolStripMenuItem)sender).Tag);
			textBox.Cut();
		}

		private static void copyMenuClick(object sender, EventArgs e)
		{
			RichTextBox textBox = ((RichTextBox)((ToolStripMenuItem)sender).Tag);
			textBox.Copy();
		}

		private static void pasteMenuClick(object sender, EventArgs e)
		{
			RichTextBox textBox = ((RichTextBox)((ToolStripMenuItem)sender).Tag);
			textBox.Paste();
		}

		private static void InitializeContextMenuPaste(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ContextMenuStrip editContextMenu = ((ContextMenuStrip)sender);
			((ToolStripMenuItem)editContextMenu.Items[2]).Enabled = System.Windows.Forms.Clipboard.ContainsText();
		}
		#endregion

		public static bool IsHelpCatalogInstalled(VisualStudioVersion studio, string catalogId, string catalogTitle)
		{
			string help2regKey = null;

            if (studio == VisualStudioVersion.VisualStudio_11)
				help2regKey = "SOFTWARE\\Microsoft\\Help\\v2.0\\Catalogs\\VisualStudio11";
			else if (studio == VisualStudioVersion.VisualStudio_12)
                help2regKey = "SOFTWARE\\Microsoft\\Help\\v2.1\\Catalogs\\VisualStudio12";
			else if (studio == VisualStudioVersion.VisualStudio_14)
				help2regKey = "SOFTWARE\\Microsoft\\Help\\v2.2\\Catalogs\\VisualStudio14";
			else if (studio == VisualStudioVersion.VisualStudio_15 || studio == VisualStudioVersion.VisualStudio_16)
				help2regKey = "SOFTWARE\\Microsoft\\Help\\v2.3\\Catalogs\\VisualStudio15";
			else
                return false;

			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(help2regKey);
			if (regKey != null)
			{
				string catalogPath = (string)regKey.GetValue("LocationPath", "", RegistryValueOptions.DoNotExpandEnvironmentNames);
				regKey.Close();
				if (!string.IsNullOrEmpty(catalogPath))
				{
					catalogPath = Path.Combine(Environment.ExpandEnvironmentVariables(catalogPath), "ContentStore");
					if (Directory.Exists(catalogPath))
					{
						foreach (string enumIndex in Directory.GetFiles(catalogPath, "installedBooks.*.xml"))
						{
							System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
							doc.Load(enumIndex);
							if (doc.DocumentElement.SelectSingleNode(
								string.Format("//book-list/book[@vendorname='Devart' and starts-with(@productname, '{0}') and @displayname='{1}']", catalogId, catalogTitle)) != null)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
