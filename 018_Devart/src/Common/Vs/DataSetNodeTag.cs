using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;

#nullable disable
namespace Devart.Common.Vs
{
  // 015 holds a namespace Devart.Common.Devart, which would hide the root Devart here.
  using Devart = global::Devart;
  /// <summary>
  /// Node that contains in TreeView corresponding with DataSet object.
  /// </summary>
  internal class DataSetNodeTag
  {
    private object m_Value;
    private object m_RealValue;
    private DataRelation m_OriginalRelation;
    private Type m_OriginalType;
    private string m_Type;
    private Bitmap m_Image;
    private bool m_Virtual;

    /// <summary>
    /// Owner can differ from Source here; the shorter constructor sets both to the same object and
    /// leaves Relation null.
    /// </summary>
    public DataSetNodeTag(
      object Data,
      object OriginalObject,
      DataRelation OriginalRelation,
      Type OriginalType,
      string Type)
    {
      this.m_Value = Data;
      this.m_RealValue = OriginalObject;
      this.m_OriginalRelation = OriginalRelation;
      this.m_OriginalType = OriginalType;
      this.m_Type = Type;
      // Relation nodes get a fixed embedded bitmap instead of a type image, so OriginalType may be
      // null for them.
      if (Type == "ParentRelation")
        this.m_Image = this.LoadRelationImage();
      else
        this.m_Image = DesignHelpers.GetControlImage(OriginalType);
    }

    public DataSetNodeTag(object Data, Type OriginalType, string Type)
    {
      this.m_Value = Data;
      this.m_RealValue = Data;
      this.m_OriginalType = OriginalType;
      this.m_Type = Type;
      if (Type == "ParentRelation")
        this.m_Image = this.LoadRelationImage();
      else
        this.m_Image = DesignHelpers.GetControlImage(OriginalType);
    }

    /// <summary>
    /// Loads the embedded bitmap each time it is called, so every relation node gets its own Bitmap
    /// instance. Magenta pixels become transparent. Throws if the resource is absent, which makes
    /// the constructor fail.
    /// </summary>
    private Bitmap LoadRelationImage()
    {
      Assembly assembly = typeof (DataSetManagerControl).Assembly;
      string str1 = Devart.Common.Design.DesignHelpers.GetAssemblyBaseName(assembly);
      Stream manifestResourceStream = assembly.GetManifestResourceStream(str1 + ".Resources.Relation.bmp");
      if (manifestResourceStream != null)
      {
        Bitmap bitmap = new Bitmap(manifestResourceStream);
        bitmap.MakeTransparent(Color.Magenta);
        return bitmap;
      }
      string str2 = "Resource Relation.bmp not found";
      throw new Exception(str2);
    }

    /// <summary>
    ///      Real  value.
    /// </summary>
    public object Source
    {
      get => this.m_Value;
      set => this.m_Value = value;
    }

    /// <summary>
    ///      Original  value.
    /// </summary>
    public object Owner => this.m_RealValue;

    /// <summary>
    /// Original DataRelation for relation node - parent or child.
    /// </summary>
    public DataRelation Relation => this.m_OriginalRelation;

    /// <summary>
    /// Original Type for object ( DataTable, DataSet, DataRelation or DataColumn )
    /// </summary>
    public Type ColumnType
    {
      get => this.m_OriginalType;
      // The image is rebuilt only when the type actually changes, so assigning the same type keeps
      // any Icon set by hand.
      set
      {
        if (!(this.m_OriginalType != value))
          return;
        this.m_OriginalType = value;
        this.m_Image = DesignHelpers.GetControlImage(this.m_OriginalType);
      }
    }

    /// <summary>
    /// Type of node  ( Table, DataSet, ParentRelation, ChildRelation or Column )
    /// </summary>
    public string Kind
    {
      get => this.m_Type;
      set => this.m_Type = value;
    }

    /// <summary>
    /// Image for dislaying near this node.
    /// </summary>
    public Bitmap Icon
    {
      get => this.m_Image;
      set => this.m_Image = value;
    }

    /// <summary>
    /// Show: true - that this node is virtual
    /// </summary>
    public bool IsMarked
    {
      get => this.m_Virtual;
      set => this.m_Virtual = value;
    }
  }
}
