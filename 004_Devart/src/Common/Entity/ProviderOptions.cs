/*
 * Holds provider settings as read-write properties with no validation, plus a flags value that
 * HasOption tests bit by bit. A new instance starts with every boolean off, CaseSensitive null and
 * only HoldInUse set in Options.
 */
namespace Devart.Common.Entity
{
	internal partial class ProviderOptions
	{
    private bool _trackChanges;
    private bool _lazyLoading;
    private bool _validateOnSave;
    private bool _autoDetect;
    private bool _useTransactions;
    /// <summary>
    /// The constructor never assigns this field, so it stays null until a caller sets it, which
    /// gives a third state beside true and false.
    /// </summary>
    private bool? _caseSensitive;
    private ConfigurationFlags _options;

		public ProviderOptions()
		{
      this.TrackChanges = false;
      this.LazyLoading = false;
      this.ValidateOnSave = false;
      this.UseTransactions = false;
      this.Options = ConfigurationFlags.HoldInUse;
      this.AutoDetect = false;
    }

    public bool TrackChanges
    {
      get
      {
        return _trackChanges;
      }
      set
      {
        _trackChanges = value;
      }
    }
    public bool LazyLoading
    {
      get
      {
        return _lazyLoading;
      }
      set
      {
        _lazyLoading = value;
      }
    }
    public bool ValidateOnSave
    {
      get
      {
        return _validateOnSave;
      }
      set
      {
        _validateOnSave = value;
      }
    }
    public bool AutoDetect
    {
      get
      {
        return _autoDetect;
      }
      set
      {
        _autoDetect = value;
      }
    }
    public bool UseTransactions
    {
      get
      {
        return _useTransactions;
      }
      set
      {
        _useTransactions = value;
      }
    }
    public bool? CaseSensitive
    {
      get
      {
        return _caseSensitive;
      }
      set
      {
        _caseSensitive = value;
      }
    }
    public ConfigurationFlags Options
    {
      get
      {
        return _options;
      }
      set
      {
        _options = value;
      }
    }

    /// <summary>
    /// Returns true only when every bit of option is also set in Options. With Options = HoldInUse,
    /// HasOption(HoldInUse) is true, and any combination that adds an unset bit is false. A zero
    /// option is always true, since (Options &amp; 0) == 0.
    /// </summary>
    public bool HasOption(ConfigurationFlags option)
    {
      var flag = false;
      if ((Options & option) == option)
        return true;
      return flag;
    }
  }
}
