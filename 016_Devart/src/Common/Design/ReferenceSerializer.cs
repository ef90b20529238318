using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace Devart.Common.Design
{
	public static class DesignerUtils
	{
		/// <summary>The public instance properties a type declares itself (not inherited ones).</summary>
		public const BindingFlags FlagsProperties = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
	}

	/// <summary>
	/// CodeDOM serializer of a component that refers to other components: the component's code
	/// is written by the standard component serializer, then each member serializer makes sure
	/// the reference it stands for is written.
	/// </summary>
	public abstract class ReferenceSerializer : CodeDomSerializer
	{
		protected ArrayList serializers = new ArrayList();
		private bool initialized;

		protected abstract Type GetSerializedType();

		/// <summary>Fills serializers with the member serializers of the type.</summary>
		protected virtual void Initialize()
		{
		}

		protected CodeDomSerializer GetBaseSerializer(IDesignerSerializationManager manager)
		{
			return (CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer));
		}

		public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
		{
			return GetBaseSerializer(manager).Deserialize(manager, codeObject);
		}

		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			if (!initialized)
			{
				Initialize();
				initialized = true;
			}
			object code = GetBaseSerializer(manager).Serialize(manager, value);
			CodeStatementCollection statements = code as CodeStatementCollection;
			if (statements != null)
			{
				CodeExpression target = SerializeToExpression(manager, value);
				foreach (MemberSerializer serializer in serializers)
					serializer.Serialize(manager, this, value, target, statements);
				OnSerialized(manager, value, statements);
			}
			return code;
		}

		/// <summary>Lets a serializer rework the statements written for value.</summary>
		protected virtual void OnSerialized(IDesignerSerializationManager manager, object value, CodeStatementCollection statements)
		{
		}

		internal CodeExpression GetExpression(IDesignerSerializationManager manager, object value)
		{
			return SerializeToExpression(manager, value);
		}

		/// <summary>The index of the statement that assigns target.name, or -1.</summary>
		public static int FindAssignment(CodeStatementCollection statements, string name)
		{
			for (int i = 0; i < statements.Count; i++)
			{
				CodeAssignStatement assign = statements[i] as CodeAssignStatement;
				if (assign != null && assign.Left is CodePropertyReferenceExpression && ((CodePropertyReferenceExpression)assign.Left).PropertyName == name)
					return i;
			}
			return -1;
		}
	}

	/// <summary>Serializes one property of a component.</summary>
	public abstract class MemberSerializer
	{
		protected readonly PropertyInfo property;

		protected MemberSerializer(PropertyInfo property)
		{
			if (property == null)
				throw new ArgumentNullException("property");
			this.property = property;
		}

		public abstract void Serialize(IDesignerSerializationManager manager, ReferenceSerializer owner, object value, CodeExpression target, CodeStatementCollection statements);

		protected void SetAssignment(CodeStatementCollection statements, CodeExpression target, CodeExpression right)
		{
			int i = ReferenceSerializer.FindAssignment(statements, property.Name);
			CodeAssignStatement assign = new CodeAssignStatement(new CodePropertyReferenceExpression(target, property.Name), right);
			if (i >= 0)
				statements[i] = assign;
			else
				statements.Add(assign);
		}
	}

	/// <summary>
	/// A property that refers to another component of the design (its connection, its commands):
	/// written as an assignment of that component's reference, also where the property hides an
	/// inherited one and the standard serializer leaves it out.
	/// </summary>
	public class ChildSerializer : MemberSerializer
	{
		public ChildSerializer(PropertyInfo property) : base(property)
		{
		}

		public override void Serialize(IDesignerSerializationManager manager, ReferenceSerializer owner, object value, CodeExpression target, CodeStatementCollection statements)
		{
			object reference = property.GetValue(value, null);
			IComponent child = reference as IComponent;
			if (reference == null)
			{
				// An unset reference writes no code.
				int i = ReferenceSerializer.FindAssignment(statements, property.Name);
				if (i >= 0)
					statements.RemoveAt(i);
				return;
			}
			if (child == null || child.Site == null || target == null)
				return;
			CodeExpression expression = owner.GetExpression(manager, child);
			if (expression != null)
				SetAssignment(statements, target, expression);
		}
	}

	/// <summary>A property that holds the object the component belongs to: written as the root component (this).</summary>
	public class ParentSerializer : MemberSerializer
	{
		public ParentSerializer(PropertyInfo property) : base(property)
		{
		}

		public override void Serialize(IDesignerSerializationManager manager, ReferenceSerializer owner, object value, CodeExpression target, CodeStatementCollection statements)
		{
			if (target == null)
				return;
			RootContext root = (RootContext)manager.Context[typeof(RootContext)];
			object parent = property.GetValue(value, null);
			if (parent != null && root != null && parent == root.Value)
				SetAssignment(statements, target, root.Expression);
		}
	}

	/// <summary>A command: its connection and transaction are references to objects of the design.</summary>
	public abstract class DbCommandSerializer : ReferenceSerializer
	{
		protected override void Initialize()
		{
			serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", DesignerUtils.FlagsProperties)));
			serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Transaction", DesignerUtils.FlagsProperties)));
		}
	}

	/// <summary>A data adapter: its four commands are components of the design.</summary>
	public abstract class DbDataAdapterSerializer : ReferenceSerializer
	{
		protected override void Initialize()
		{
			foreach (string name in new string[] { "SelectCommand", "InsertCommand", "UpdateCommand", "DeleteCommand" })
				serializers.Add(new ChildSerializer(GetSerializedType().GetProperty(name, DesignerUtils.FlagsProperties)));
		}
	}

	/// <summary>
	/// A connection: setting ConnectionString resets every setting, so its assignment is
	/// written before the other properties' assignments.
	/// </summary>
	public abstract class DbConnectionSerializer : ReferenceSerializer
	{
		protected override void OnSerialized(IDesignerSerializationManager manager, object value, CodeStatementCollection statements)
		{
			int i = FindAssignment(statements, "ConnectionString");
			if (i <= 0)
				return;
			int first = 0;
			while (first < i && !(statements[first] is CodeAssignStatement && ((CodeAssignStatement)statements[first]).Left is CodePropertyReferenceExpression))
				first++;
			CodeStatement assign = statements[i];
			statements.RemoveAt(i);
			statements.Insert(first, assign);
		}
	}

	/// <summary>A data table component: its commands and connection are references, its owner the root component.</summary>
	public abstract class DbDataTableSerializer : ReferenceSerializer
	{
		protected override void Initialize()
		{
			serializers.Add(new ParentSerializer(GetSerializedType().GetProperty("Owner")));
			foreach (string name in new string[] { "SelectCommand", "UpdateCommand", "InsertCommand", "DeleteCommand", "Connection" })
				serializers.Add(new ChildSerializer(GetSerializedType().GetProperty(name)));
		}
	}

	/// <summary>
	/// A data set: its connection is a reference, and the data table components of the design that
	/// it holds (of the provider's table type) are added to its Tables in code.
	/// </summary>
	public abstract class DbDataSetSerializer : ReferenceSerializer
	{
		protected abstract Type GetDataTableSerializedType();

		protected override void Initialize()
		{
			serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", DesignerUtils.FlagsProperties)));
		}

		protected override void OnSerialized(IDesignerSerializationManager manager, object value, CodeStatementCollection statements)
		{
			CodeExpression target = GetExpression(manager, value);
			if (target == null)
				return;
			foreach (System.Data.DataTable table in ((System.Data.DataSet)value).Tables)
			{
				IComponent component = table as IComponent;
				if (!GetDataTableSerializedType().IsInstanceOfType(table) || component.Site == null)
					continue;
				CodeExpression tableExpression = GetExpression(manager, table);
				if (tableExpression != null)
					statements.Add(new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(target, "Tables"), "Add", tableExpression));
			}
		}
	}
}
