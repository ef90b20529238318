/*
 * Attribute holding an option page id and a module GUID string, which VsDialogPageEx reads to
 * build its page content.
 */
using System;

namespace Devart.EntityDeveloper.Vs
{
  public class FormattingGroupAttribute : Attribute
  {
    public string PageId;
    public string ModuleId;

    public FormattingGroupAttribute(string pageId, string moduleId)
    {
      PageId = pageId;
      ModuleId = moduleId;
    }
  }
}
