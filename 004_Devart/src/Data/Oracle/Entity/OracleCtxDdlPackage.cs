/*
 * Runs administrative commands over a single Oracle connection, with one public method for each
 * command variant. Each method passes its arguments to the matching CtxDdlBuilder method, which
 * returns command text, and hands that text to ExecuteAction. ExecuteAction opens the connection
 * only if it is not already open, runs the text as a non-query and closes the connection again
 * only in that case. A caller who keeps the connection open therefore controls its lifetime across
 * several calls. Overloads with fewer arguments call builder overloads with fewer arguments, and
 * what those overloads fill in is left to CtxDdlBuilder.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle.Entity
{
    /// <summary>
    /// The connection is the only state, so one instance can run any number of commands against it
    /// in any order.
    /// </summary>
    public class OracleCtxDdlPackage
    {
        private OracleConnection m_Connection;
        /// <summary>
        /// Rejecting null here means ExecuteAction never has to guard against a missing Connection.
        /// The private setter keeps the connection fixed for the life of the instance.
        /// </summary>
        public OracleCtxDdlPackage(OracleConnection connection)
        {
            if (connection == null) {
				throw new ArgumentNullException("connection");
            }
            Connection = connection;
        }
        public OracleConnection Connection
        {
            get { return this.m_Connection; }
            private set { this.m_Connection = value; }
        }
      /// <summary>
      /// Every public method below has this shape: build the text from the arguments, then run it
      /// at once. Nothing is queued or batched, so each call is a separate execution and, when the
      /// connection starts closed, a separate open and close.
      /// </summary>
      public void AddAttrSection (string groupName, string sectionName, string tag)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddAttributeSection(groupName, sectionName, tag));
	  }
      public void AddFieldSection (string groupName, string sectionName, string tag)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddFieldSection(groupName, sectionName, tag));
	  }
      /// <summary>
      /// The visible flag is forwarded only by this overload; the three-argument form leaves that
      /// choice to the builder.
      /// </summary>
      public void AddFieldSection (string groupName, string sectionName, string tag, bool visible)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddFieldSection(groupName, sectionName, tag, visible));
	  }
      public void AddIndex (string setName, string columnList, string storageClause)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddIndex(setName, columnList, storageClause));
	  }
      public void AddMdata (string idxName, string sectionName, string mdataValue, string mdataRowid)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddMetadata(idxName, sectionName, mdataValue, mdataRowid));
	  }
      /// <summary>
      /// partName is forwarded only by this five-argument overload; the four-argument form omits
      /// it.
      /// </summary>
      public void AddMdata (string idxName, string sectionName, string mdataValue, string mdataRowid, string partName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddMetadata(idxName, sectionName, mdataValue, mdataRowid, partName));
	  }
      public void AddMdataColumn (string groupName, string sectionName, string columnName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddMetadataColumn(groupName, sectionName, columnName));
	  }
      public void AddMdataSection (string groupName, string sectionName, string tag)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddMetadataSection(groupName, sectionName, tag));
	  }
      public void AddSdataColumn (string groupName, string sectionName, string columnName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddStoredDataColumn(groupName, sectionName, columnName));
	  }
      public void AddSdataSection (string groupName, string sectionName, string tag, string datatype)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddStoredDataSection(groupName, sectionName, tag, datatype));
	  }
      public void AddSpecialSection (string groupName, string sectionName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddSpecialSection(groupName, sectionName));
	  }
      /// <summary>
      /// The stoplist methods take the stoplist name first and the entry second, and a language can
      /// be added only for stopwords.
      /// </summary>
      public void AddStopclass (string stoplistName, string stopclass)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddStopClass(stoplistName, stopclass));
	  }
      public void AddStopSection (string sectionGroup, string tag)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddStopSection(sectionGroup, tag));
	  }
      public void AddStoptheme (string stoplistName, string stoptheme)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddStopTheme(stoplistName, stoptheme));
	  }
      public void AddStopword (string stoplistName, string stopword)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddStopWord(stoplistName, stopword));
	  }
      public void AddStopword (string stoplistName, string stopword, string language)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddStopWord(stoplistName, stopword, language));
	  }
      /// <summary>
      /// altValue is forwarded only by the four-argument overload.
      /// </summary>
      public void AddSubLexer (string lexerName, string language, string subLexer)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddSubLexer(lexerName, language, subLexer));
	  }
      public void AddSubLexer (string lexerName, string language, string subLexer, string altValue)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddSubLexer(lexerName, language, subLexer, altValue));
	  }
      public void AddZoneSection (string groupName, string sectionName, string tag)
	  {
		 this.ExecuteAction(CtxDdlBuilder.AddZoneSection(groupName, sectionName, tag));
	  }
      public void CopyPolicy (string sourcePolicy, string policyName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CopyPolicy(sourcePolicy, policyName));
	  }
      public void CreateIndexSet (string setName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreateIndexSet(setName));
	  }
      public void CreatePolicy (string policyName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreatePolicy(policyName));
	  }
      /// <summary>
      /// The CreatePolicy overloads form a chain in which each adds one trailing argument, in the
      /// order filter, sectionGroup, lexer, stoplist, wordlist. To pass a lexer you must also
      /// supply filter and sectionGroup; a null in any position is forwarded to the builder as it
      /// is.
      /// </summary>
      public void CreatePolicy (string policyName, string filter)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreatePolicy(policyName, filter));
	  }
      public void CreatePolicy (string policyName, string filter, string sectionGroup)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreatePolicy(policyName, filter, sectionGroup));
	  }
      public void CreatePolicy (string policyName, string filter, string sectionGroup, string lexer)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreatePolicy(policyName, filter, sectionGroup, lexer));
	  }
      public void CreatePolicy (string policyName, string filter, string sectionGroup, string lexer, string stoplist)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreatePolicy(policyName, filter, sectionGroup, lexer, stoplist));
	  }
      public void CreatePolicy (string policyName, string filter, string sectionGroup, string lexer, string stoplist, string wordlist)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreatePolicy(policyName, filter, sectionGroup, lexer, stoplist, wordlist));
	  }
      public void CreatePreference (string preferenceName, string objectName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreatePreference(preferenceName, objectName));
	  }
      public void CreateSectionGroup (string groupName, string groupType)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreateSectionGroup(groupName, groupType));
	  }
      public void CreateShadowIndex (string idxName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreateShadowIndex(idxName));
	  }
      /// <summary>
      /// parallelDegree is a plain int in the three-argument form, so it cannot be passed as null
      /// the way maxtime can in OptimizeIndex.
      /// </summary>
      public void CreateShadowIndex (string idxName, string parameterString)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreateShadowIndex(idxName, parameterString));
	  }
      public void CreateShadowIndex (string idxName, string parameterString, int parallelDegree)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreateShadowIndex(idxName, parameterString, parallelDegree));
	  }
      public void CreateStoplist (string stoplistName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreateStoplist(stoplistName));
	  }
      public void CreateStoplist (string stoplistName, string stoplistType)
	  {
		 this.ExecuteAction(CtxDdlBuilder.CreateStoplist(stoplistName, stoplistType));
	  }
      public void DropIndexSet (string setName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.DropIndexSet(setName));
	  }
      public void DropPolicy (string policyName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.DropPolicy(policyName));
	  }
      public void DropPreference (string preferenceName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.DropPreference(preferenceName));
	  }
      public void DropSectionGroup (string groupName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.DropSectionGroup(groupName));
	  }
      public void DropShadowIndex (string idxName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.DropShadowIndex(idxName));
	  }
      public void DropStoplist (string stoplistName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.DropStoplist(stoplistName));
	  }
      public void ExchangeShadowIndex (string idxName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.ExchangeShadowIndex(idxName));
	  }
      /// <summary>
      /// partitionName is forwarded only by this overload.
      /// </summary>
      public void ExchangeShadowIndex (string idxName, string partitionName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.ExchangeShadowIndex(idxName, partitionName));
	  }
      public void OptimizeIndex (string idxName, string optlevel)
	  {
		 this.ExecuteAction(CtxDdlBuilder.OptimizeIndex(idxName, optlevel));
	  }
      /// <summary>
      /// maxtime is int?, so null is a legal value here and is handed through to the builder
      /// unchanged.
      /// </summary>
      public void OptimizeIndex (string idxName, string optlevel, int? maxtime)
	  {
		 this.ExecuteAction(CtxDdlBuilder.OptimizeIndex(idxName, optlevel, maxtime));
	  }
      public void OptimizeIndex (string idxName, string optlevel, int? maxtime, string token)
	  {
		 this.ExecuteAction(CtxDdlBuilder.OptimizeIndex(idxName, optlevel, maxtime, token));
	  }
      public void OptimizeIndex (string idxName, string optlevel, int? maxtime, string token, string partName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.OptimizeIndex(idxName, optlevel, maxtime, token, partName));
	  }
      public void OptimizeIndex (string idxName, string optlevel, int? maxtime, string token, string partName, int? tokenType)
	  {
		 this.ExecuteAction(CtxDdlBuilder.OptimizeIndex(idxName, optlevel, maxtime, token, partName, tokenType));
	  }
      /// <summary>
      /// To set parallelDegree, all six earlier arguments must be given, although maxtime and
      /// tokenType may be null.
      /// </summary>
      public void OptimizeIndex (string idxName, string optlevel, int? maxtime, string token, string partName, int? tokenType, int parallelDegree)
	  {
		 this.ExecuteAction(CtxDdlBuilder.OptimizeIndex(idxName, optlevel, maxtime, token, partName, tokenType, parallelDegree));
	  }
      public void PopulatePending (string idxName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.PopulatePending(idxName));
	  }
      /// <summary>
      /// partName is forwarded only by this overload.
      /// </summary>
      public void PopulatePending (string idxName, string partName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.PopulatePending(idxName, partName));
	  }
      public void RecreateIndexOnline (string idxName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RecreateIndexOnline(idxName));
	  }
      public void RecreateIndexOnline (string idxName, string parameterString)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RecreateIndexOnline(idxName, parameterString));
	  }
      public void RecreateIndexOnline (string idxName, string parameterString, int parallelDegree)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RecreateIndexOnline(idxName, parameterString, parallelDegree));
	  }
      /// <summary>
      /// Each RecreateIndexOnline overload adds one trailing argument, in the order
      /// parameterString, parallelDegree, partitionName.
      /// </summary>
      public void RecreateIndexOnline (string idxName, string parameterString, int parallelDegree, string partitionName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RecreateIndexOnline(idxName, parameterString, parallelDegree, partitionName));
	  }
      public void RemoveIndex (string setName, string columnList)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveIndex(setName, columnList));
	  }
      public void RemoveMdata (string idxName, string sectionName, string mdataValue, string mdataRowid)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveMetadata(idxName, sectionName, mdataValue, mdataRowid));
	  }
      public void RemoveMdata (string idxName, string sectionName, string mdataValue, string mdataRowid, string partName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveMetadata(idxName, sectionName, mdataValue, mdataRowid, partName));
	  }
      /// <summary>
      /// The overload is chosen by the static type of the second argument. For example,
      /// RemoveSection("g", 3) calls this int form, while RemoveSection("g", "s") or a literal null
      /// calls the string form, because null does not convert to int.
      /// </summary>
      public void RemoveSection (string groupName, int sectionId)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveSection(groupName, sectionId));
	  }
      public void RemoveSection (string groupName, string sectionName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveSection(groupName, sectionName));
	  }
      public void RemoveStopclass (string stoplistName, string stopclass)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveStopClass(stoplistName, stopclass));
	  }
      public void RemoveStoptheme (string stoplistName, string stoptheme)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveStopTheme(stoplistName, stoptheme));
	  }
      public void RemoveStopword (string stoplistName, string stopword)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveStopWord(stoplistName, stopword));
	  }
      public void RemoveStopword (string stoplistName, string stopword, string language)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveStopWord(stoplistName, stopword, language));
	  }
      /// <summary>
      /// The one-argument form omits the language, leaving the builder overload to decide what is
      /// removed.
      /// </summary>
      public void RemoveSubLexer (string lexerName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveSubLexer(lexerName));
	  }
      public void RemoveSubLexer (string lexerName, string language)
	  {
		 this.ExecuteAction(CtxDdlBuilder.RemoveSubLexer(lexerName, language));
	  }
      public void ReplaceIndexMetadata (string idxName, string parameterString)
	  {
		 this.ExecuteAction(CtxDdlBuilder.ReplaceIndexMetadata(idxName, parameterString));
	  }
      public void SetAttribute (string preferenceName, string attributeName, string attributeValue)
	  {
		 this.ExecuteAction(CtxDdlBuilder.SetAttribute(preferenceName, attributeName, attributeValue));
	  }
      /// <summary>
      /// No arguments are forwarded, so which index is targeted is left entirely to the builder.
      /// </summary>
      public void SyncIndex ()
	  {
		 this.ExecuteAction(CtxDdlBuilder.SyncIndex());
	  }
      public void SyncIndex (string idxName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.SyncIndex(idxName));
	  }
      public void SyncIndex (string idxName, string memory)
	  {
		 this.ExecuteAction(CtxDdlBuilder.SyncIndex(idxName, memory));
	  }
      public void SyncIndex (string idxName, string memory, string partName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.SyncIndex(idxName, memory, partName));
	  }
      public void SyncIndex (string idxName, string memory, string partName, int parallelDegree)
	  {
		 this.ExecuteAction(CtxDdlBuilder.SyncIndex(idxName, memory, partName, parallelDegree));
	  }
      public void SyncIndex (string idxName, string memory, string partName, int parallelDegree, int? maxtime)
	  {
		 this.ExecuteAction(CtxDdlBuilder.SyncIndex(idxName, memory, partName, parallelDegree, maxtime));
	  }
      /// <summary>
      /// locking is a non-nullable int and comes last, so every earlier argument, including maxtime
      /// (which may be null), must be supplied.
      /// </summary>
      public void SyncIndex (string idxName, string memory, string partName, int parallelDegree, int? maxtime, int locking)
	  {
		 this.ExecuteAction(CtxDdlBuilder.SyncIndex(idxName, memory, partName, parallelDegree, maxtime, locking));
	  }
      public void UnsetAttribute (string preferenceName, string attributeName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.UnsetAttribute(preferenceName, attributeName));
	  }
      /// <summary>
      /// The UpdatePolicy overloads follow the same argument chain as CreatePolicy.
      /// </summary>
      public void UpdatePolicy (string policyName)
	  {
		 this.ExecuteAction(CtxDdlBuilder.UpdatePolicy(policyName));
	  }
      public void UpdatePolicy (string policyName, string filter)
	  {
		 this.ExecuteAction(CtxDdlBuilder.UpdatePolicy(policyName, filter));
	  }
      public void UpdatePolicy (string policyName, string filter, string sectionGroup)
	  {
		 this.ExecuteAction(CtxDdlBuilder.UpdatePolicy(policyName, filter, sectionGroup));
	  }
      public void UpdatePolicy (string policyName, string filter, string sectionGroup, string lexer)
	  {
		 this.ExecuteAction(CtxDdlBuilder.UpdatePolicy(policyName, filter, sectionGroup, lexer));
	  }
      public void UpdatePolicy (string policyName, string filter, string sectionGroup, string lexer, string stoplist)
	  {
		 this.ExecuteAction(CtxDdlBuilder.UpdatePolicy(policyName, filter, sectionGroup, lexer, stoplist));
	  }
      public void UpdatePolicy (string policyName, string filter, string sectionGroup, string lexer, string stoplist, string wordlist)
	  {
		 this.ExecuteAction(CtxDdlBuilder.UpdatePolicy(policyName, filter, sectionGroup, lexer, stoplist, wordlist));
	  }
		/// <summary>
		/// Runs one command on Connection and restores the connection's open or closed state
		/// afterwards.
		/// </summary>
		private void ExecuteAction(string commandText) {
			// The state is recorded before opening so that the finally block closes only a
			// connection this method opened. Any state other than Open leads to the Open call.
			bool connectionIsOpen = Connection.State == ConnectionState.Open;
			if (!connectionIsOpen)
				Connection.Open();
			// The try block starts after Open, so if Open throws there is nothing to close. If
			// CreateCommand or ExecuteNonQuery throws, finally still closes a connection opened
			// here, and the exception propagates to the caller.
			try {
				OracleCommand command = Connection.CreateCommand();
				command.CommandText = commandText;
				// The row count returned by ExecuteNonQuery is discarded, so success means only
				// that no exception was thrown.
				command.ExecuteNonQuery();
			}
			finally {
				// When the connection was already open on entry, it is left open here for the
				// caller to manage.
				if (!connectionIsOpen)
					Connection.Close();
			}
		}
    }
}
