/*
 * Reads a project XML file only for its connection provider, its connection string and the names
 * of its templates. LoadFromFile streams through the file with XmlTextReader. Inside the
 * EntityDeveloper element, each Connection element sets both connection properties and each
 * Template element adds a name. The setters are private, so callers call LoadFromFile and then
 * read the properties. A parse error keeps whatever was read before it.
 */
#region Using Directives

using System.IO;
using System.Xml;
using System.Collections.Generic;

using EntityDeveloper.Serialization;

#endregion

namespace EntityDeveloper.ConsoleApp
{
  internal class ProjectFileLoader : ModelSerializerBase
  {
    private string _connectionProvider;
    private string _connectionString;
    /// <summary>
    /// Created in the constructor, so TemplateNames is not null; each LoadFromFile call appends to
    /// the same list.
    /// </summary>
    private List<string> _templateNames;

    public ProjectFileLoader()
    {
      TemplateNames = new List<string>();
    }

    public void LoadFromFile(string path)
    {
      // A null, empty or missing path returns without touching the properties.
      if (path == null || path == string.Empty || !File.Exists(path))
        return;

      XmlTextReader reader = new XmlTextReader(path);
      // With no resolver, external DTD or entity references are not fetched.
      reader.XmlResolver = null;

      try
      {
        if (reader != null)
        {
          while (reader.Read())
          {
            switch (reader.NodeType)
            {
              case XmlNodeType.Element:
                {
                  if (reader.LocalName == "EntityDeveloper")
                  {
                    // This inner loop reads to the end of the document, so it matches Connection
                    // and Template elements at any depth, and a later Connection overwrites an
                    // earlier one.
                    while (reader.Read())
                    {
                      switch (reader.NodeType)
                      {
                        case XmlNodeType.Element:
                          {
                            if (reader.LocalName == "Connection")
                            {
                              ConnectionProvider = reader.GetAttribute("Provider");

                              ConnectionString = reader.GetAttribute("ConnectionString");
                            }
                            else if (reader.LocalName == "Template")
                            {
                              // PredefinedTemplateName takes precedence, so Template with
                              // PredefinedTemplateName "A" and Name "B" adds "A"; a Template with
                              // neither attribute adds nothing.
                              string name = reader.GetAttribute("PredefinedTemplateName");
                              if (!string.IsNullOrEmpty(name))
                              {
                                TemplateNames.Add(name);
                              }
                              else
                              {
                                name = reader.GetAttribute("Name");
                                if (!string.IsNullOrEmpty(name))
                                {
                                  TemplateNames.Add(name);
                                }
                              }
                            }

                            break;
                          }
                        case XmlNodeType.EndElement:
                          {
                            break;
                          }
                      }
                    }
                  }

                  break;
                }
              case XmlNodeType.EndElement:
                {
                  if (reader.LocalName == "EntityDeveloper")
                  {
                    reader.Close();
                    return;
                  }

                  break;
                }
            }
          }
        }

        return;
      }
      catch
      {
        // Malformed XML is swallowed; values read before the error stay set.
        return;
      }
      finally
      {
        // Closes the reader on every exit path, including after the explicit Close above.
        if (reader != null)
          reader.Close();
      }
    }

    #region Properties

    public string ConnectionProvider
    {
      get
      {
        return _connectionProvider;
      }
      private set
      {
        _connectionProvider = value;
      }
    }

    public string ConnectionString
    {
      get
      {
        return _connectionString;
      }
      private set
      {
        _connectionString = value;
      }
    }

    public List<string> TemplateNames
    {
      get
      {
        return _templateNames;
      }
      private set
      {
        _templateNames = value;
      }
    }

    #endregion
  }
}
