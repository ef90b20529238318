/*
 * Maps the data designer's requests for connection UI, properties and support objects to this
 * provider's own classes, creating a new instance on each request. Every other type is left to the
 * ADO.NET base factory.
 */
using System;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.Runtime.InteropServices;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Vs.DDEX
{
[
Guid("E9E1B6A3-544F-49D2-9D15-A29B0B2BD6F5")
]
internal class OracleProviderObjectFactory : AdoDotNetProviderObjectFactory
{
	#region Constructor

	public OracleProviderObjectFactory()
	: base()
	{
	}

	#endregion Constructor

	#region Methods

	public override Object CreateObject(Type objType)
	{
		if (objType == typeof(DataConnectionUIControl))
		{
			return ((Object) new OracleConnectionUIControl());
		}
		if (objType == typeof(DataConnectionProperties))
		{
			return ((Object) new OracleConnectionProperties());
		}
		if (objType == typeof(DataConnectionSupport))
		{
			return ((Object) new OracleConnectionSupport());
		}

		// Types are compared for exact equality, so a request for a subtype of the three above
		// also falls through to the base.
		return base.CreateObject(objType);
	}

	#endregion Methods

}
}
