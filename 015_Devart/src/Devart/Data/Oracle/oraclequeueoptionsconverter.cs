/*
 * Type converters that let the designer write queue option and agent objects into generated code
 * as constructor calls. Each converter reports that it can convert to InstanceDescriptor. For its
 * own value type, it then finds a public constructor with exact parameter types by reflection and
 * builds a descriptor whose arguments are the object's current property values. Any other value, a
 * missing constructor or any other destination type goes to the base converter. NameTypeConverter
 * also reads a string back into an agent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace Devart.Data.Oracle
{
	#region NameConverter
	/// <summary>
	/// Lets a designer save a OracleQueueAgent as a call to its (string, string) constructor, passing
	/// Name and Address.
	/// </summary>
	internal class NameConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Returns true for InstanceDescriptor whatever the value is; ConvertTo decides per value.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A null destination type is rejected before any conversion is tried.
			if (destinationType == null)
				throw new ArgumentException("Invalid destination type");

			// This branch is taken only for a OracleQueueAgent. Any other value, or any other
			// destination type, goes to the base converter.
			if (destinationType == typeof(InstanceDescriptor) && value is OracleQueueAgent)
			{
				OracleQueueAgent o = (OracleQueueAgent)value;
				Type[] typeArr = new Type[] { typeof(string), typeof(string) };
				// GetConstructor returns null when no public constructor has exactly these
				// parameter types, and the code then falls through to the base converter, which
				// throws for InstanceDescriptor.
				System.Reflection.ConstructorInfo ci = typeof(OracleQueueAgent).GetConstructor(typeArr);
				if (ci != null)
					return new InstanceDescriptor(ci, new object[] { o.Name, o.Address });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
	#endregion

	#region PartitionOptionsConverter
	/// <summary>
	/// Saves MessageProperties through its eight-argument constructor. The argument order is
	/// priority, expiration, retry count, correlation, recipients, exception queue, agent and
	/// MessageState.
	/// </summary>
	internal class PartitionOptionsConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentException("Invalid destination type");

			// A value that is not MessageProperties, including null, goes to the base converter.
			if (destinationType == typeof(InstanceDescriptor) && value is MessageProperties)
			{
				MessageProperties o = (MessageProperties)value;
				Type[] typeArr = new Type[] { typeof(int), typeof(int), typeof(int), typeof(string),
					typeof(OracleQueueAgent[]), typeof(string), typeof(OracleQueueAgent), typeof(OracleQueueDeliveryMode) };
				System.Reflection.ConstructorInfo ci = typeof(MessageProperties).GetConstructor(typeArr);
				if (ci != null)
				{
					// The recipients collection is copied into an array because the constructor
					// takes a OracleQueueAgent[]. An empty collection gives an empty array.
					OracleQueueAgent[] arr = new OracleQueueAgent[o.Recipients.Count];
					o.Recipients.CopyTo(arr, 0);
					return new InstanceDescriptor(ci, new object[] { o.Priority, o.Expiration, o.RetryCount, o.Correlation,
						arr, o.ExceptionQueue, o.Agent, o.MessageState });
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
	#endregion

	#region NameTypeConverter
	/// <summary>
	/// Converts a OracleQueueAgent to and from its name alone. Reading a string creates an agent with
	/// only the name set, so the address is lost on a round trip.
	/// </summary>
	internal class NameTypeConverter : TypeConverter
	{
		/// <summary>
		/// Unlike the other converters here, this one derives from TypeConverter rather than
		/// ExpandableObjectConverter, so it offers no expandable sub-properties.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentException("Invalid destination type");

			// The agent is saved as a call to its (string) constructor with the name alone.
			if (destinationType == typeof(InstanceDescriptor) && value is OracleQueueAgent)
				return new InstanceDescriptor(typeof(OracleQueueAgent).GetConstructor(new Type[] { typeof(string) }), new object[] { ((OracleQueueAgent)value).Name });

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Only strings can be read back; other source types go to the base converter.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Any string, including an empty one, is passed to the one-argument constructor; other
			// values go to the base converter.
			if (value is string)
				return new OracleQueueAgent((string)value);

			return base.ConvertFrom(context, culture, value);
		}
	}
	#endregion

	#region QueueOptionsConverter
	/// <summary>
	/// Saves OracleQueueOptions through its (OracleQueueType, double, double, double, string) constructor.
	/// Argument order: mode, min, max, step, label.
	/// </summary>
	internal class QueueOptionsConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentException("Invalid destination type");

			if (destinationType == typeof(InstanceDescriptor) && value is OracleQueueOptions)
			{
				// Mode, MinValue, MaxValue, Step and Label are read through their getters, so a
				// null label is written as an empty string.
				OracleQueueOptions o = (OracleQueueOptions)value;
				Type[] typeArr = new Type[] { typeof(OracleQueueType), typeof(double), typeof(double), typeof(double), typeof(string) };
				System.Reflection.ConstructorInfo ci = typeof(OracleQueueOptions).GetConstructor(typeArr);
				if (ci != null)
					return new InstanceDescriptor(ci, new object[] { o.Mode, o.MinValue, o.MaxValue, o.Step, o.Label });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
	#endregion

	#region ExtendedOptionsConverter
	/// <summary>
	/// Saves DequeueOptions through its nine-argument constructor: consumer name, navigation,
	/// dequeue mode, visibility, wait, message id, correlation id, transformation and MessageState.
	/// </summary>
	internal class ExtendedOptionsConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentException("Invalid destination type");

			if (destinationType == typeof(InstanceDescriptor) && value is DequeueOptions)
			{
				DequeueOptions o = (DequeueOptions)value;
				// Three string parameters follow the int wait. Swapping MsgId, CorrelationId or
				// Transformation in the argument array would still match the types and would
				// silently mix up the values.
				Type[] typeArr = new Type[] { typeof(string), typeof(NavigationMode), typeof(DequeueMode), 
					typeof(Visibility), typeof(int), typeof(string), typeof(string), 
					typeof(string), typeof(OracleQueueDeliveryMode) };
				System.Reflection.ConstructorInfo ci = typeof(DequeueOptions).GetConstructor(typeArr);
				if (ci != null)
					return new InstanceDescriptor(ci, new object[] { 
						o.ConsumerName, o.Navigation, o.DequeueMode, 
						o.Visibility, o.Wait, o.MsgId, o.CorrelationId, o.Transformation, o.MessageState });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
	#endregion

	#region TypeOptionsConverter
	/// <summary>
	/// Saves EnqueueOptions through its four-argument constructor: visibility, delivery mode,
	/// correlation and MessageState.
	/// </summary>
	internal class TypeOptionsConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentException("Invalid destination type");

			if (destinationType == typeof(InstanceDescriptor) && value is EnqueueOptions)
			{
				EnqueueOptions o = (EnqueueOptions)value;
				// DeliveryMode and OracleQueueDeliveryMode are separate types, and both appear in
				// the signature.
				Type[] typeArr = new Type[] { typeof(Visibility), typeof(DeliveryMode), typeof(string), typeof(OracleQueueDeliveryMode)};
				System.Reflection.ConstructorInfo ci = typeof(EnqueueOptions).GetConstructor(typeArr);
				if (ci != null)
					return new InstanceDescriptor(ci, new object[] { o.Visibility, o.DeliveryMode, o.Correlation, o.MessageState});
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
	#endregion
}
