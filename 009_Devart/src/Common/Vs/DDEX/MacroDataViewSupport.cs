#if !NET_4_0 && !NET_3_5 && !NET_2_0
#undef CODE_CONTRACTS
#endif

using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Microsoft.VisualStudio.Data;

namespace Devart.Common.Vs.DDEX
{
	internal class MacroDataViewSupport : Microsoft.VisualStudio.Data.DataViewSupport
	{
		private static char[] macrosDelimeter = new char[] { ';' };
		private static char[] nameValueDelimeter = new char[] { '=' };
		private readonly Dictionary<string, string> macros;

		public MacroDataViewSupport(string resource, Assembly containingAssembly, string macro) :
			base(resource, containingAssembly)
		{
			macros = new Dictionary<string, string>();
			if (!string.IsNullOrEmpty(macro))
			{
				foreach (string pair in macro.Split(macrosDelimeter))
				{
					string[] nameValue = pair.Split(nameValueDelimeter);

					if (nameValue.Length != 2)
						throw new System.ArgumentException("macros");

					macros.Add(nameValue[0], nameValue[1]);
				}
			}
		}

		public override Stream GetSupportStream(CultureInfo culture)
		{
			Stream stream = base.GetSupportStream(culture);

			using (stream)
			{
				string xml = new StreamReader(stream).ReadToEnd();
	
				foreach (KeyValuePair<string, string> macro in macros)
					xml = xml.Replace(macro.Key, macro.Value);

				MemoryStream result = new MemoryStream(xml.Length);
				StreamWriter writer = new StreamWriter(result);
				writer.Write(xml);
				writer.Flush();
				result.Seek(0, SeekOrigin.Begin);

				return result;
			}
		}
	}
}
