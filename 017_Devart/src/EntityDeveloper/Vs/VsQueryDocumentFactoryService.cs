/*
 * Opens a new query document in Visual Studio through EdUtils.CreateVsDocument. The document gets
 * the ".eqry" extension and a name generated from the base "Query" and the names of the query
 * documents already open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EntityDeveloper;
using EntityDeveloper.NetShell;
using Devart.Shell.Utils;

namespace Devart.EntityDeveloper.Vs
{
  class VsQueryDocumentFactoryService : IQueryDocumentFactory
  {
    private IServiceProvider m_serviceProvider;

    public VsQueryDocumentFactoryService(IServiceProvider serviceProvider)
    {
      m_serviceProvider = serviceProvider;
    }

    void IQueryDocumentFactory.NewQueryDocument()
    {
      EdUtils.CreateVsDocument(this.GetNewDocumentName() + ".eqry", m_serviceProvider);
    }

    private string GetNewDocumentName()
    {
      // Only documents of type QueryDocument are considered when avoiding name clashes.
      IEnumerable<string> names = Devart.Shell.ServiceManager.Documents.OfType<QueryDocument>().Select(p => p.Name);
      return DocumentUtils.GenerateNewName("Query", names);
    }
  }
}
