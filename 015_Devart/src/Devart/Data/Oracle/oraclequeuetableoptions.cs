/*
 * Carries the settings passed to dbms_aqadm.create_queue_table: payload type, storage clause, sort
 * order, consumer mode, message grouping, comment, compatibility, instance numbers and the secure
 * flag. OracleQueueTable fills and reads it in Create, Load and ReadQueueTableProperties, and
 * compares it with a default instance to decide whether the designer writes it out.
 * QueueTableOptionsConverter saves it as a call to the ten-argument constructor using the current
 * property values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle
{
	[TypeConverter(typeof(QueueTableOptionsConverter))]
	public sealed class OracleQueueTableOptions
	{
		#region Fields
		/// <summary>
		/// These start as empty strings rather than null; the enums, flags and instance numbers
		/// take their type defaults of 0 or false.
		/// </summary>
		private string _payloadTypeName = "";
		private string _comment = "";
		private OracleQueueMessageGrouping _queueType;
		private bool _multipleConsumers;
		private OracleQueueSortOrder _sortOrder;
		private string _storageClause;
		private OracleQueueCompatible _compatible;
		private int _primaryInstance;
		private int _secondaryInstance;
		private bool _secure;
		#endregion


		#region Constructors

		public OracleQueueTableOptions()
		{}

		/// <summary>
		/// Stores the name as given, bypassing the setter's upper-casing, so scott.msg stays
		/// lower-case here but not when set through PayloadTypeName.
		/// </summary>
		public OracleQueueTableOptions(string payloadTypeName)
		{
			_payloadTypeName = payloadTypeName;
		}

		public OracleQueueTableOptions(string payloadTypeName, string storageClause, OracleQueueSortOrder sortOrder,
			bool multipleConsumers, OracleQueueMessageGrouping queueType, string comment,
			OracleQueueCompatible compatible, int primaryInstance, int secondaryInstance, bool secure)
		{
			// All values are stored directly; the designer converter calls this constructor with
			// values already normalized by the property getters.
			_payloadTypeName = payloadTypeName;
			_storageClause = storageClause;
			_sortOrder = sortOrder;
			_multipleConsumers = multipleConsumers;
			_queueType = queueType;
			_comment = comment;
			_compatible = compatible;
			_primaryInstance = primaryInstance;
			_secondaryInstance = secondaryInstance;
			_secure = secure;
		}
		#endregion

		#region Properties
		public string PayloadTypeName
		{
			get
			{
				// A null name reads as empty, which GetHashCode and Equals rely on through this
				// getter.
				if (_payloadTypeName == null)
					return "";
				return _payloadTypeName;
			}
			// The name is normalized the same way as OracleQueueTable.QueueTableName. Unquoted owner and type are
			// upper-cased, so "scott.msg" is stored as "SCOTT.MSG".
			set
			{
				if (value != null && value != string.Empty)
				{
					string owner, name;
					IdentifierHelper.SplitQualifiedName(value, out owner, out name, false);
					if (owner != null && owner != String.Empty && !IdentifierHelper.IsQuoted(owner))
						owner = owner.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					if (name != null && name != String.Empty && !IdentifierHelper.IsQuoted(name))
						name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					if (owner != null && owner != String.Empty)
						_payloadTypeName = owner + "." + name;
					else
						_payloadTypeName = name;
				}
				else
					_payloadTypeName = value;
			}
		}

		public string StorageClause
		{
			set { _storageClause = value; }
			get
			{
				// A null clause reads as empty, so Equals treats null and empty clauses as equal.
				if (_storageClause == null)
					return string.Empty;
				return _storageClause;
			}
		}

		public OracleQueueSortOrder SortList
		{
			set { _sortOrder = value; }
			get { return _sortOrder; }
		}

		public bool MultipleConsumers
		{
			set { _multipleConsumers = value; }
			get { return _multipleConsumers; }
		}

		public OracleQueueMessageGrouping MessageGrouping
		{
			set { _queueType = value; }
			get { return _queueType; }
		}

		/// <summary>
		/// Unlike the other strings, Comment returns null as stored, so a null comment and an empty
		/// one are not equal.
		/// </summary>
		public string Comment
		{
			set { _comment = value; }
			get { return _comment; }
		}

		public OracleQueueCompatible Compatible
		{
			set { _compatible = value; }
			get { return _compatible; }
		}

		public int PrimaryInstance
		{
			set { _primaryInstance = value; }
			get { return _primaryInstance; }
		}

		public int SecondaryInstance
		{
			set { _secondaryInstance = value; }
			get { return _secondaryInstance; }
		}

		public bool Secure
		{
			set { _secure = value; }
			get { return _secure; }
		}
		#endregion

		#region Methods
		public override bool Equals(Object obj)
		{
			// The non-short-circuit & evaluates every comparison, and strings compare by value
			// through their getters. Other objects fall back to reference equality.
			if (obj is OracleQueueTableOptions)
				return PayloadTypeName == ((OracleQueueTableOptions)obj).PayloadTypeName &
					   StorageClause == ((OracleQueueTableOptions)obj).StorageClause &
					   SortList == ((OracleQueueTableOptions)obj).SortList &
					   MultipleConsumers == ((OracleQueueTableOptions)obj).MultipleConsumers &
					   MessageGrouping == ((OracleQueueTableOptions)obj).MessageGrouping &
					   Comment == ((OracleQueueTableOptions)obj).Comment &
					   Compatible == ((OracleQueueTableOptions)obj).Compatible &
					   PrimaryInstance == ((OracleQueueTableOptions)obj).PrimaryInstance &
					   SecondaryInstance == ((OracleQueueTableOptions)obj).SecondaryInstance &
					   Secure == ((OracleQueueTableOptions)obj).Secure;
			else
				return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			// XOR of the hashes of the values Equals compares, read through the same getters, so
			// equal options give equal hashes.
			return ((PayloadTypeName == null) ? 0 : PayloadTypeName.GetHashCode()) ^
					   StorageClause.GetHashCode() ^
					   SortList.GetHashCode() ^
					   MultipleConsumers.GetHashCode() ^
					   MessageGrouping.GetHashCode() ^
					   ((Comment == null) ? 0 : Comment.GetHashCode()) ^
					   Compatible.GetHashCode() ^
					   PrimaryInstance.GetHashCode() ^
					   SecondaryInstance.GetHashCode() ^
					   Secure.GetHashCode();
		}

		public override string ToString()
		{
			// The text is fixed and carries none of the values.
			return "OracleQueueTableOptions";
		}
		#endregion
	}

	/// <summary>
	/// Saves the options as a call to the ten-argument constructor. The argument array follows its
	/// parameter order: payload type, storage clause, sort list, consumers flag, grouping, comment,
	/// compatible, primary instance, secondary instance and secure.
	/// </summary>
	internal class QueueTableOptionsConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentException("Invalid destination type");

			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && value is OracleQueueTableOptions)
			{
				// StorageClause is read through its getter, so a null clause is written as an
				// empty string.
				OracleQueueTableOptions o = (OracleQueueTableOptions)value;
				System.Type[] typeArr = new Type[] { typeof(string), typeof(string), typeof(OracleQueueSortOrder), typeof(bool),
					typeof(OracleQueueMessageGrouping), typeof(string), typeof(OracleQueueCompatible), typeof(int), typeof(int), 
					typeof(bool) };
				System.Reflection.ConstructorInfo ci = typeof(OracleQueueTableOptions).GetConstructor(typeArr);
				if (ci != null)
					return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] { o.PayloadTypeName, o.StorageClause, o.SortList, 
						o.MultipleConsumers, o.MessageGrouping, o.Comment, o.Compatible, o.PrimaryInstance, o.SecondaryInstance, 
						o.Secure});
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
