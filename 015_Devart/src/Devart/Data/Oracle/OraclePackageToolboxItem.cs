/*
 * Toolbox entry that places an OraclePackage on a design surface. For that type name it creates
 * the component through a factory method in the design assembly, found by reflection, and then
 * asks the host's type resolution service to reference the runtime assembly; other type names get
 * the default ToolboxItem behaviour.
 */
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System;
using System.Reflection;

namespace Devart.Data.Oracle
{
    [Serializable]
    internal class OraclePackageToolboxItem : ToolboxItem
    {
		public OraclePackageToolboxItem()
            : base(typeof(OraclePackage))
		{
		}

        /// <summary>
        /// Serialization constructor: the base is still bound to OraclePackage, and then
        /// Deserialize restores the item's stored state.
        /// </summary>
        public OraclePackageToolboxItem(SerializationInfo info, StreamingContext context)
            : base(typeof(OraclePackage))
        {
            Deserialize(info, context);
        }

		protected override IComponent[] CreateComponentsCore(IDesignerHost host)
		{
			// Only the exact full name of OraclePackage takes the custom path.
			if (TypeName != "Devart.Data.Oracle.OraclePackage")
				return base.CreateComponentsCore(host);
            IDesignerHost dummyHost = host;
			IComponent component = CreateCRDComponent(dummyHost);
            // An empty array means nothing is added to the design surface.
            if (component == null)
                return new IComponent[0];
            // When the host offers no type resolution service, the component is still returned,
            // but no assembly reference is added.
            ITypeResolutionService trSvc = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
            if (trSvc != null)
            {
                AssemblyName.Name = "Devart.Data.Oracle";
                AssemblyName.Version = new Version("10.0.0.0");
                trSvc.ReferenceAssembly(AssemblyName);
            }
            return new IComponent[] { component };

        }

        /// <summary>
        /// Loads the design assembly by name and version, then invokes
        /// OraclePackageDesigner.CreatePackage as a static method, passing the host as its only
        /// argument.
        /// </summary>
        private IComponent CreateCRDComponent(IDesignerHost dummyHost)
        {
            Assembly assembly = Assembly.Load(new AssemblyName() { Name = "Devart.Data.Oracle.Design", Version = new Version("10.0.0.0") });
            if (assembly != null)
                return (IComponent)assembly.GetType("Devart.Data.Oracle.Design.OraclePackageDesigner").GetMethod("CreatePackage").Invoke(null, new object[] { dummyHost });
            // Fallback: the host creates a plain OraclePackage itself.
            return dummyHost.CreateComponent(typeof(OraclePackage));
        }
    }
}
