/*
 * Holds a queue mode, a numeric range given as minimum, maximum and step, and a label, all as
 * plain settable properties with no validation. Designers save it through QueueOptionsConverter,
 * which calls the five-argument constructor, and two instances are equal when all five values
 * match.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace Devart.Data.Oracle
{
	[TypeConverter(typeof(QueueOptionsConverter))]
	public class OracleQueueOptions
	{
		#region Fields
		private OracleQueueType _mode;
		private double _minValue;
		private double _maxValue;
		private double _step;
		private string _label;
		#endregion

		#region Constructors
		public OracleQueueOptions()
		{}

		/// <summary>
		/// MinValue, MaxValue and Step keep their default of 0.
		/// </summary>
		public OracleQueueOptions(OracleQueueType mode, string label)
		{
			_mode = mode;
			_label = label;
		}

		public OracleQueueOptions(OracleQueueType mode, double minValue, double maxValue, double step, string label)
		{
			_mode = mode;
			_minValue = minValue;
			_maxValue = maxValue;
			_step = step;
			_label = label;
		}
		#endregion

		#region Properties
		public OracleQueueType Mode
		{
			set { _mode = value; }
			get { return _mode; }
		}

		public double MinValue
		{
			set { _minValue = value; }
			get { return _minValue; }
		}

		public double MaxValue
		{
			set { _maxValue = value; }
			get { return _maxValue; }
		}

		public double Step
		{
			set { _step = value; }
			get { return _step; }
		}

		public string Label
		{
			set { _label = value; }
			get
			{
				// A null label reads as an empty string, so Equals treats null and "" labels alike
				// and GetHashCode never calls through null.
				if (_label == null)
					return string.Empty;
				return _label;
			}
		}
		#endregion

		#region Methods
		public override bool Equals(object obj)
		{
			// The non-short-circuit & evaluates every comparison. Any other object falls through
			// to object.Equals, which compares references.
			if (obj is OracleQueueOptions)
				return Mode == ((OracleQueueOptions)obj).Mode &
					MinValue == ((OracleQueueOptions)obj).MinValue &
					MaxValue == ((OracleQueueOptions)obj).MaxValue &
					Step == ((OracleQueueOptions)obj).Step &
					Label == ((OracleQueueOptions)obj).Label;
			else
				return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return Mode.GetHashCode() ^
				   MinValue.GetHashCode() ^
				   MaxValue.GetHashCode() ^
				   Step.GetHashCode() ^
				   Label.GetHashCode();
		}

		public override string ToString()
		{
			// The text is fixed and carries none of the values.
			return "OracleQueueOptions";
		}
		#endregion
	}
}
