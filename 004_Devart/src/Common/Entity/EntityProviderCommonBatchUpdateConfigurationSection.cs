using System.ComponentModel;
using System.Configuration;
using System.Data.Entity;
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents the parameters of batch update in the <see cref="T:System.Configuration.ConfigurationElement" />.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class EntityProviderCommonBatchUpdateConfigurationSection : ConfigurationElement
	{
		public EntityProviderCommonBatchUpdateConfigurationSection()
		{
            // Seeds the properties from the current options, so attributes missing from the file
            // keep their present values.
            EntityProviderCommonBatchUpdateConfigurationSection.CopyFromOptions(ProviderSettings.GetInstance().GetCommandOptions(), this);
		}

		/// <summary>
		/// Applies the deserialized values to the provider settings.
		/// </summary>
		protected override void PostDeserialize()
		{
            // Runs after the element is read and writes the values back to the shared options of
            // the current settings.
            EntityProviderCommonBatchUpdateConfigurationSection.ApplyToOptions(this, ProviderSettings.GetInstance().GetCommandOptions());
		}

		private static void ApplyToOptions(EntityProviderCommonBatchUpdateConfigurationSection section, CommandOptions options)
		{
			options.SetBatching(section.AsynchronousBatch);
			options.SetTimeout(section.BatchSize);
			options.SetEnabled(section.Enabled);
		}

		private static void CopyFromOptions(CommandOptions options, EntityProviderCommonBatchUpdateConfigurationSection section)
		{
			 // Mirrors ApplyToOptions. Both methods must keep the same property-to-option pairing,
			 // or values will not round-trip.
			 section.AsynchronousBatch = options.GetBatching();
			 section.BatchSize = options.GetTimeout();
			 section.Enabled = options.GetEnabled();
		}

		/// <summary>
		/// Gets or sets a value indicating whether Batch Update support is Enabled.
		/// </summary>
		[ConfigurationProperty("Enabled")]
		public bool Enabled
		{
			get
			{
				// Unboxes the stored value. The constructor always sets it first.
				return (bool)this["Enabled"];
			}
			set
			{
				this["Enabled"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the Batch Update size.
		/// </summary>
		[ConfigurationProperty("BatchSize")]
		public int BatchSize
		{
			get
			{
				return (int)this["BatchSize"];
			}
			set
			{
				this["BatchSize"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use asynchronous batch update.
		/// </summary>
		[ConfigurationProperty("AsynchronousBatch")]
		public bool AsynchronousBatch
		{
			get
			{
				return (bool)this["AsynchronousBatch"];
			}
			set
			{
				this["AsynchronousBatch"] = value;
			}
		}
	}
}
