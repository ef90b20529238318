/*
 * Reflection-based helpers that reach SSIS pipeline objects from a property-grid context at design
 * time. When the edited instance is the designer's PipelinePropertiesWrapper, they read its
 * non-public fields to get the designer host, component metadata or pipeline object; otherwise
 * they try public properties on the instance and on objects it exposes. Reflection failures are
 * swallowed, so callers may get null and must check. SetConnections binds a component's runtime
 * connections to managers from a Connections collection, and ResetConnections clears those
 * bindings again.
 */
using System;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime.Design;
using System.ComponentModel.Design;
using System.Reflection;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  static class DesignServices
  {

    /// <summary>
    /// Looks only at the first runtime connection; returns null when there is none, its ID is
    /// empty, or cs has no manager with that ID.
    /// </summary>
    public static ConnectionManager GetConnectionManager( IDTSComponentMetaData100 mc, Connections cs)
    {
      ConnectionManager conn = null;

      if (mc.RuntimeConnectionCollection.Count > 0) {
          IDTSRuntimeConnection100 c = mc.RuntimeConnectionCollection[0];

          if (! String.IsNullOrEmpty(c.ConnectionManagerID) && cs.Contains(c.ConnectionManagerID)) {
              conn = cs[c.ConnectionManagerID];
          }
      }
      return conn;
    }

    /// <summary>
    /// Binds every runtime connection with a non-empty ID to the native interface of the manager
    /// with that ID, so component code can read the manager from its runtime connection.
    /// </summary>
    public static void SetConnections(IDTSComponentMetaData100 mc, Connections cs)
    {
      foreach (IDTSRuntimeConnection100 c in mc.RuntimeConnectionCollection)
      {
        String id = c.ConnectionManagerID;

        if (!String.IsNullOrEmpty(id)) {
          ConnectionManager conn = cs[id];

          c.ConnectionManager = DtsConvert.GetExtendedInterface(conn);
        }
      }
    }

    /// <summary>
    /// Clears the manager on every runtime connection, reversing SetConnections.
    /// </summary>
    public static void ResetConnections(IDTSComponentMetaData100 mc)
    {
      foreach (IDTSRuntimeConnection100 c in mc.RuntimeConnectionCollection) {
        c.ConnectionManager = null;
      }
    }

    /// <summary>
    /// Starts with the context's container, then its service provider. For the pipeline properties
    /// wrapper, it asks the wrapper's private pipelineDesigner field for IDesignerHost through its
    /// public GetService; if reflection throws, the earlier host is kept.
    /// </summary>
    public static IDesignerHost GetDesignerHost(this ITypeDescriptorContext context )
    {
      IDesignerHost host = context.Container as IDesignerHost;

      if (host == null) {
        host = (IDesignerHost) context.GetService ( typeof ( IDesignerHost ) );
      }

      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper") {
        try {
          Object pipelineDesigner = context.Instance.GetType().InvokeMember(
            "pipelineDesigner",
            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
            null,
            context.Instance,
            new Object [] { } );
          
          host = (IDesignerHost) pipelineDesigner.GetType().
            InvokeMember ( "GetService", BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.InvokeMethod, null, pipelineDesigner, new Object [] { typeof(IDesignerHost) } );
        } catch {
        }
      }

      return host;
    }

    /// <summary>
    /// Tries, in order: the wrapper's private metadata field; a public DtsComponentMetadata
    /// property on a component instance; the same property on the instance's BrowsableObject; and
    /// then on its SelectedObject. Each later step runs only while the result is still null, and
    /// any exception, including a missing member or failed cast, just leaves it null.
    /// </summary>
    public static IDTSComponentMetaData100 GetComponentMetaData(this ITypeDescriptorContext context )
    {
      IDTSComponentMetaData100 mc = null;

      if ( context.Instance.GetType().Name == "PipelinePropertiesWrapper" ) {
        try {
          mc = (IDTSComponentMetaData100) context.Instance.GetType().
            InvokeMember(
              "metadata",
              BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
              null,
              context.Instance,
              new Object [] { } );
        } catch {}
      }
      else {
        if ( context.Instance is IComponent ) {
          try {
            mc = (IDTSComponentMetaData100) context.Instance.GetType().
              InvokeMember(
                "DtsComponentMetadata",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
                null,
                context.Instance,
                new Object [] { } );
          } catch { }
        }
        if ( mc == null ) {
          try {
            Object oParent = context.Instance.GetType().
              InvokeMember(
                "BrowsableObject",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
                null,
                context.Instance,
                new Object [] { } );

            if ( oParent != null ) {
              mc = (IDTSComponentMetaData100) oParent.GetType().
                InvokeMember(
                  "DtsComponentMetadata",
                  BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
                  null,
                  oParent,
                  new Object [] { } );
            }
          } catch {}
        }
        if ( mc == null ) {
          try {
            Object oParent = context.Instance.GetType().
              InvokeMember(
                "SelectedObject",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
                null,
                context.Instance,
                new Object [] { } );

            if ( oParent != null ) {
              mc = (IDTSComponentMetaData100) oParent.GetType().
                InvokeMember(
                  "DtsComponentMetadata",
                  BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
                  null,
                  oParent,
                  new Object [] { } );
            }
          } catch {}
        }
      }

      return mc;
    }

    /// <summary>
    /// Name of the property being edited; a context without a property descriptor throws a
    /// NullReferenceException.
    /// </summary>
    public static string GetPropertyName(ITypeDescriptorContext context)
    {
      return context.PropertyDescriptor.Name;
    }

    /// <summary>
    /// Reads the wrapper's private pipelineObject field; for any other instance type, a missing
    /// field or a value that is not an IDTSObject100, it returns null.
    /// </summary>
    public static IDTSObject100 GetPipelineObject(ITypeDescriptorContext context)
    {
      IDTSObject100 pO = null;

      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper") {
        try {


          object oPipelinePropertiesWrapper = context.Instance.GetType().
            InvokeMember(
              "pipelineObject",
              BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
              null,
              context.Instance,
              new Object[] { });

          pO = (IDTSObject100)oPipelinePropertiesWrapper;

        }
        catch
        {
        }

      }

      return pO;
    }
  }
}
