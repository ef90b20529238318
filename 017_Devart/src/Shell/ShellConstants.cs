using System;

namespace Devart.Shell
{
  /// <summary>
  /// Contains private constants.
  /// </summary>
  internal static class ShellConstants
  {
    /// <summary>
    /// Const string "&lt;name&gt;" for file templates in file properties.
    /// </summary>
    internal const string PlaceholderName = "<name>";

    /// <summary>
    /// Item creation canceled. Activate the editor window if necessary.
    /// </summary>
    internal const int ErrorCodeMinus4010 = -4010;

    /// <summary>
    /// Item creation canceled. Close the wizard and show error message.
    /// </summary>
    internal const int ErrorCodeMinus4011 = -4011;

    /// <summary>
    /// Item creation canceled. Close the wizard and leave the project as is.
    /// </summary>
    internal const int ErrorCodeMinus4012 = -4012;

    /// <summary>
    /// Ignore warning and continue.
    /// </summary>
    internal const int ErrorCodeMinus4015 = -4015;

    /// <summary>
    /// Visual Studio code editor factory name.
    /// </summary>
    internal const string CoreEditorKind = "VsCoreEditor";

    /// <summary>
    /// Document view type.
    /// </summary>
    internal const string DocumentKind = "VsDocument";

    /// <summary>
    /// Running Document Table cookie for an initial document.
    /// </summary>
    internal const int ValueOne = 1;

    /// <summary>
    /// Name of Visual Studio service provider.
    /// </summary>
    internal static readonly string ServiceProviderKey = "ServiceProvider";
    /// <summary>
    /// Key string for a stored value. Whoever writes the value and whoever reads it must use this
    /// same constant, or the lookup finds nothing.
    /// </summary>
    internal static readonly string LastDebugDocumentKey = "LastDebugDocumentMoniker";
    /// <summary>
    /// Key string for the count of selected project items. Renaming it changes the key, so every
    /// reader and writer must share this constant.
    /// </summary>
    internal static readonly string SelectedItemsCountKey = "SelectedProjectItemsCount";

    /// <summary>
    /// Guid of Visual Studio code editor factory.
    /// </summary>
    internal static readonly Guid ComponentIdOne = new Guid("2A69E870-D835-4d97-9C0E-E45C0F09C863");

    /// <summary>
    /// Guid of Visual Studio text view.
    /// </summary>
    internal static readonly Guid ComponentIdTwo = new Guid("601E39AB-065B-4b6a-8F72-F268BE02BB2A");

    /// <summary>
    /// Guid of Visual Studio designer editor factory.
    /// </summary>
    internal static readonly Guid ComponentIdThree = new Guid("C0414359-4197-4f96-B7A4-3BF14B733267");

    /// <summary>
    /// Guid of Visual Studio graphic designer view.
    /// </summary>
    internal static readonly Guid ComponentIdFour = new Guid("4D5C3021-D45E-4b66-B754-F8BD71B2E1C6");

    /// <summary>
    /// Guid of Visual Studio code edit text view.
    /// </summary>
    internal static readonly Guid ComponentIdFive = new Guid("1D139553-F40E-4feb-B19D-74778CFCEEAD");

    /// <summary>
    /// Guid of Visual Studio graphic design text view.
    /// </summary>
    internal static readonly Guid ComponentIdSix = new Guid("CB35EC5A-9FB2-4cb6-BB0B-A21451569A37");

    /// <summary>
    /// Guid of Visual Studio HTML Editor View.
    /// </summary>
    internal static readonly Guid ComponentIdSeven = new Guid("f6819a78-a205-47b5-be1c-675b3c7f0b8e");

    /// <summary>
    /// Guid of Visual Studio 2013 web site extension HTML Editor View.
    /// </summary>
    internal static readonly Guid ComponentIdEight = new Guid("115C9714-2545-4144-9D1A-ED01FE7ECCB0");

    /// <summary>
    /// Mask Of flags that are acceptable for values of Visual Studio user data dictionary
    /// that are associated with opened documents.
    /// </summary>
    internal static readonly uint RegistrationFlags = 256u;
  }
}
