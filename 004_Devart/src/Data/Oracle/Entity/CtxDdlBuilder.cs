/*
 * Builds, without running anything, the text of a PL/SQL anonymous block that calls one CTX_DDL
 * procedure. Every public method gets a fresh CtxDdlScript from GetBuilder, which is given the
 * procedure name. It then appends its arguments in parameter order and returns the finished text
 * from ToString. Arguments are positional, so the order of the Append calls decides which
 * procedure parameter gets each value. A null string or null int? is written as NULL, which keeps
 * later arguments in their places. Overloads of one procedure differ only in how many trailing
 * arguments they append.
 */
namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Holds no fields, so calls share no state. Each call owns its own script object, and calls made
  /// from several threads build separate strings.
  /// </summary>
  internal static class CtxDdlBuilder
  {
    /// <summary>
    /// Worked example: AddAttributeSection("G", "S", "T") returns "BEGIN\n
    /// CTX_DDL.ADD_ATTR_SECTION('G'&lt;sep&gt;'S'&lt;sep&gt;'T');\nEND;". Here &lt;sep&gt; stands
    /// for the list separator from the provider's SQL syntax settings, and the same notation is
    /// used below.
    /// </summary>
    public static string AddAttributeSection(string groupName, string sectionName, string tag) {
      // The constructor has already written the block header, the procedure name and the opening
      // parenthesis, so only the arguments remain.
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_ATTR_SECTION");
      // Each string is quoted and any apostrophe in it is doubled, so a group named a'b is written
      // as 'a''b'.
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(tag);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Emits three arguments only. The visibility flag of the four-argument overload is left out of
    /// the call entirely; it is not written as NULL or FALSE.
    /// </summary>
    public static string AddFieldSection(string groupName, string sectionName, string tag)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_FIELD_SECTION");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(tag);
      return dlBuilder.ToString();
    }

    public static string AddFieldSection(string groupName, string sectionName, string tag, bool visible)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_FIELD_SECTION");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(tag);
      // Written as the bare keyword TRUE or FALSE, not as a quoted string. A bool has no null, so
      // this overload always passes a definite value in fourth place.
      dlBuilder.AppendBoolean(visible);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// columnList and storageClause each go in as one string literal. The builder neither splits
    /// nor checks them, so a list such as a, b reaches the procedure as the single literal 'a, b'.
    /// </summary>
    public static string AddIndex(string setName, string columnList, string storageClause)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_INDEX");
      dlBuilder.AppendString(setName);
      dlBuilder.AppendString(columnList);
      dlBuilder.AppendString(storageClause);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Four arguments, with the row id passed as text in fourth place. A null row id becomes NULL
    /// there, not an empty literal.
    /// </summary>
    public static string AddMetadata(string indexName, string sectionName, string metadataValue, string metadataRowId)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_MDATA");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(metadataValue);
      dlBuilder.AppendString(metadataRowId);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// partitionName is appended last, so it lands in fifth position. Passing null gives the
    /// four-argument call plus a trailing NULL argument, which is not the same text as the
    /// four-argument overload.
    /// </summary>
    public static string AddMetadata(string indexName, string sectionName, string metadataValue, string metadataRowId, string partitionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_MDATA");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(metadataValue);
      dlBuilder.AppendString(metadataRowId);
      dlBuilder.AppendString(partitionName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Group first, then section, then column. Swapping two Append calls would hand each value to
    /// the wrong parameter with no error on the client side.
    /// </summary>
    public static string AddMetadataColumn(string groupName, string sectionName, string columnName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_MDATA_COLUMN");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(columnName);
      return dlBuilder.ToString();
    }

    public static string AddMetadataSection(string groupName, string sectionName, string tag)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_MDATA_SECTION");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(tag);
      return dlBuilder.ToString();
    }

    public static string AddStoredDataColumn(string groupName, string sectionName, string columnName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_SDATA_COLUMN");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(columnName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// dataType is sent as a quoted string like the other three arguments, so no type keyword is
    /// written unquoted into the call.
    /// </summary>
    public static string AddStoredDataSection(string groupName, string sectionName, string tag, string dataType)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_SDATA_SECTION");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(tag);
      dlBuilder.AppendString(dataType);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Only two arguments: this procedure takes no tag, unlike the other Add…Section methods.
    /// </summary>
    public static string AddSpecialSection(string groupName, string sectionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_SPECIAL_SECTION");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Stoplist name first, then the class, both quoted. The same two-argument shape is used by
    /// AddStopTheme, AddStopWord and their Remove counterparts.
    /// </summary>
    public static string AddStopClass(string stoplistName, string stopClass)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_STOPCLASS");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stopClass);
      return dlBuilder.ToString();
    }

    public static string AddStopSection(string sectionGroup, string tagName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_STOP_SECTION");
      dlBuilder.AppendString(sectionGroup);
      dlBuilder.AppendString(tagName);
      return dlBuilder.ToString();
    }

    public static string AddStopTheme(string stoplistName, string stopTheme)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_STOPTHEME");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stopTheme);
      return dlBuilder.ToString();
    }

    public static string AddStopWord(string stoplistName, string stopWord)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_STOPWORD");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stopWord);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Same as the two-argument form, plus language in third place. AddStopWord("L", "x", null)
    /// yields ('L'&lt;sep&gt;'x'&lt;sep&gt;NULL), which passes an explicit NULL instead of leaving
    /// the argument out.
    /// </summary>
    public static string AddStopWord(string stoplistName, string stopWord, string language)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_STOPWORD");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stopWord);
      dlBuilder.AppendString(language);
      return dlBuilder.ToString();
    }

    public static string AddSubLexer(string lexerName, string language, string subLexer)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_SUB_LEXER");
      dlBuilder.AppendString(lexerName);
      dlBuilder.AppendString(language);
      dlBuilder.AppendString(subLexer);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Adds alternateValue as a fourth quoted argument after subLexer. A null here writes NULL
    /// rather than falling back to the three-argument call.
    /// </summary>
    public static string AddSubLexer(string lexerName, string language, string subLexer, string alternateValue)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_SUB_LEXER");
      dlBuilder.AppendString(lexerName);
      dlBuilder.AppendString(language);
      dlBuilder.AppendString(subLexer);
      dlBuilder.AppendString(alternateValue);
      return dlBuilder.ToString();
    }

    public static string AddZoneSection(string groupName, string sectionName, string tag)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("ADD_ZONE_SECTION");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(tag);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// The source comes before the new name. Swapping the two Append calls would swap which value
    /// the procedure receives as its source.
    /// </summary>
    public static string CopyPolicy(string sourcePolicy, string policyName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("COPY_POLICY");
      dlBuilder.AppendString(sourcePolicy);
      dlBuilder.AppendString(policyName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// One argument, so no separator is written and the call reads CREATE_INDEX_SET('name').
    /// </summary>
    public static string CreateIndexSet(string setName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_INDEX_SET");
      dlBuilder.AppendString(setName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// The CreatePolicy overloads grow by one trailing argument each, in the fixed order
    /// policyName, filter, sectionGroup, lexer, stoplist, wordlist. To set a later one while
    /// skipping an earlier one, pass null for the earlier one so it is written as NULL.
    /// </summary>
    public static string CreatePolicy(string policyName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_POLICY");
      dlBuilder.AppendString(policyName);
      return dlBuilder.ToString();
    }

    public static string CreatePolicy(string policyName, string filter)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      return dlBuilder.ToString();
    }

    public static string CreatePolicy(string policyName, string filter, string sectionGroup)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      dlBuilder.AppendString(sectionGroup);
      return dlBuilder.ToString();
    }

    public static string CreatePolicy(string policyName, string filter, string sectionGroup, string lexer)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      dlBuilder.AppendString(sectionGroup);
      dlBuilder.AppendString(lexer);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Worked example: CreatePolicy("P", null, null, "LX", null) writes
    /// ('P'&lt;sep&gt;NULL&lt;sep&gt;NULL&lt;sep&gt;'LX'&lt;sep&gt;NULL), so the lexer still lands
    /// in fourth position.
    /// </summary>
    public static string CreatePolicy(string policyName, string filter, string sectionGroup, string lexer, string stoplist)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      dlBuilder.AppendString(sectionGroup);
      dlBuilder.AppendString(lexer);
      dlBuilder.AppendString(stoplist);
      return dlBuilder.ToString();
    }

    public static string CreatePolicy(string policyName, string filter, string sectionGroup, string lexer, string stoplist, string wordlist)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      dlBuilder.AppendString(sectionGroup);
      dlBuilder.AppendString(lexer);
      dlBuilder.AppendString(stoplist);
      dlBuilder.AppendString(wordlist);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// objectName is quoted like any other string. The builder does not check it against any list
    /// of object types.
    /// </summary>
    public static string CreatePreference(string preferenceName, string objectName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_PREFERENCE");
      dlBuilder.AppendString(preferenceName);
      dlBuilder.AppendString(objectName);
      return dlBuilder.ToString();
    }

    public static string CreateSectionGroup(string groupName, string groupType)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_SECTION_GROUP");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(groupType);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// A single quoted argument. The longer overloads add parameters and then parallelDegree after
    /// it.
    /// </summary>
    public static string CreateShadowIndex(string indexName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_SHADOW_INDEX");
      dlBuilder.AppendString(indexName);
      return dlBuilder.ToString();
    }

    public static string CreateShadowIndex(string indexName, string parameters)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_SHADOW_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(parameters);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// parallelDegree is a plain int, so this overload always writes a number. With 4 the call ends
    /// in &lt;sep&gt;4). A negative value keeps its minus sign, because WriteInteger formats with
    /// the invariant culture.
    /// </summary>
    public static string CreateShadowIndex(string indexName, string parameters, int parallelDegree)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_SHADOW_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(parameters);
      dlBuilder.AppendInteger2(parallelDegree);
      return dlBuilder.ToString();
    }

    public static string CreateStoplist(string stoplistName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_STOPLIST");
      dlBuilder.AppendString(stoplistName);
      return dlBuilder.ToString();
    }

    public static string CreateStoplist(string stoplistName, string stoplistType)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("CREATE_STOPLIST");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stoplistType);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Like every Drop method here, it takes only a name and emits a one-argument call.
    /// </summary>
    public static string DropIndexSet(string setName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("DROP_INDEX_SET");
      dlBuilder.AppendString(setName);
      return dlBuilder.ToString();
    }

    public static string DropPolicy(string policyName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("DROP_POLICY");
      dlBuilder.AppendString(policyName);
      return dlBuilder.ToString();
    }

    public static string DropPreference(string preferenceName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("DROP_PREFERENCE");
      dlBuilder.AppendString(preferenceName);
      return dlBuilder.ToString();
    }

    public static string DropSectionGroup(string groupName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("DROP_SECTION_GROUP");
      dlBuilder.AppendString(groupName);
      return dlBuilder.ToString();
    }

    public static string DropShadowIndex(string indexName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("DROP_SHADOW_INDEX");
      dlBuilder.AppendString(indexName);
      return dlBuilder.ToString();
    }

    public static string DropStoplist(string stoplistName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("DROP_STOPLIST");
      dlBuilder.AppendString(stoplistName);
      return dlBuilder.ToString();
    }

    public static string ExchangeShadowIndex(string indexName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("EXCHANGE_SHADOW_INDEX");
      dlBuilder.AppendString(indexName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// partitionName follows the index name. Passing null writes NULL in second place instead of
    /// omitting the argument as the one-argument overload does.
    /// </summary>
    public static string ExchangeShadowIndex(string indexName, string partitionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("EXCHANGE_SHADOW_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(partitionName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// In the OptimizeIndex overloads the argument order is index, level, maxTime, token,
    /// partitionName, tokenType, parallelDegree. Each longer overload appends exactly the next one.
    /// </summary>
    public static string OptimizeIndex(string indexName, string optimizationLevel)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("OPTIMIZE_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(optimizationLevel);
      return dlBuilder.ToString();
    }

    public static string OptimizeIndex(string indexName, string optimizationLevel, int? maxTime)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("OPTIMIZE_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(optimizationLevel);
      // maxTime is int?. A null value is written as NULL rather than dropped, so the token and the
      // arguments after it still land in positions four onward.
      dlBuilder.AppendNullableInteger(maxTime);
      return dlBuilder.ToString();
    }

    public static string OptimizeIndex(string indexName, string optimizationLevel, int? maxTime, string token) {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("OPTIMIZE_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(optimizationLevel);
      dlBuilder.AppendNullableInteger(maxTime);
      dlBuilder.AppendString(token);
      return dlBuilder.ToString();
    }

    public static string OptimizeIndex(string indexName, string optimizationLevel, int? maxTime, string token, string partitionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("OPTIMIZE_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(optimizationLevel);
      dlBuilder.AppendNullableInteger(maxTime);
      dlBuilder.AppendString(token);
      dlBuilder.AppendString(partitionName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Worked example: OptimizeIndex("IDX", "LVL", null, null, "P1", 3) writes
    /// ('IDX'&lt;sep&gt;'LVL'&lt;sep&gt;NULL&lt;sep&gt;NULL&lt;sep&gt;'P1'&lt;sep&gt;3). The
    /// numeric tokenType is unquoted.
    /// </summary>
    public static string OptimizeIndex(string indexName, string optimizationLevel, int? maxTime, string token, string partitionName, int? tokenType)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("OPTIMIZE_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(optimizationLevel);
      dlBuilder.AppendNullableInteger(maxTime);
      dlBuilder.AppendString(token);
      dlBuilder.AppendString(partitionName);
      dlBuilder.AppendNullableInteger(tokenType);
      return dlBuilder.ToString();
    }

    public static string OptimizeIndex(string indexName, string optimizationLevel, int? maxTime, string token, string partitionName, int? tokenType, int parallelDegree)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("OPTIMIZE_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(optimizationLevel);
      dlBuilder.AppendNullableInteger(maxTime);
      dlBuilder.AppendString(token);
      dlBuilder.AppendString(partitionName);
      dlBuilder.AppendNullableInteger(tokenType);
      // parallelDegree is the only non-nullable number in this overload, so the seventh argument
      // is always digits and never NULL.
      dlBuilder.AppendInteger2(parallelDegree);
      return dlBuilder.ToString();
    }

    public static string PopulatePending(string indexName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("POPULATE_PENDING");
      dlBuilder.AppendString(indexName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// The partition name is a second quoted argument. A null value writes NULL there.
    /// </summary>
    public static string PopulatePending(string indexName, string partitionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("POPULATE_PENDING");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(partitionName);
      return dlBuilder.ToString();
    }

    public static string RecreateIndexOnline(string indexName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("RECREATE_INDEX_ONLINE");
      dlBuilder.AppendString(indexName);
      return dlBuilder.ToString();
    }

    public static string RecreateIndexOnline(string indexName, string parameters)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("RECREATE_INDEX_ONLINE");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(parameters);
      return dlBuilder.ToString();
    }

    public static string RecreateIndexOnline(string indexName, string parameters, int parallelDegree)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("RECREATE_INDEX_ONLINE");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(parameters);
      dlBuilder.AppendInteger2(parallelDegree);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Here partitionName comes after parallelDegree, whereas SyncIndex and OptimizeIndex put
    /// partitionName before it. Each method keeps its own order, so arguments can't be copied
    /// between them unchanged.
    /// </summary>
    public static string RecreateIndexOnline(string indexName, string parameters, int parallelDegree, string partitionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("RECREATE_INDEX_ONLINE");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(parameters);
      dlBuilder.AppendInteger2(parallelDegree);
      dlBuilder.AppendString(partitionName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Set name, then column list as one quoted literal, mirroring AddIndex without the storage
    /// clause.
    /// </summary>
    public static string RemoveIndex(string setName, string columnList)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_INDEX");
      dlBuilder.AppendString(setName);
      dlBuilder.AppendString(columnList);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Mirrors AddMetadata argument for argument, so the same values in the same order target the
    /// entry that AddMetadata added.
    /// </summary>
    public static string RemoveMetadata(string indexName, string sectionName, string metadataValue, string metadataRowId)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_MDATA");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(metadataValue);
      dlBuilder.AppendString(metadataRowId);
      return dlBuilder.ToString();
    }

    public static string RemoveMetadata(string indexName, string sectionName, string metadataValue, string metadataRowId, string partitionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_MDATA");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(sectionName);
      dlBuilder.AppendString(metadataValue);
      dlBuilder.AppendString(metadataRowId);
      dlBuilder.AppendString(partitionName);
      return dlBuilder.ToString();
    }

    public static string RemoveSection(string groupName, string sectionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_SECTION");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendString(sectionName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Chosen by overload resolution when the second argument is an int, and the id is then written
    /// unquoted. RemoveSection("G", 12) gives ('G'&lt;sep&gt;12), while RemoveSection("G", "12")
    /// picks the string overload and gives ('G'&lt;sep&gt;'12').
    /// </summary>
    public static string RemoveSection(string groupName, int sectionId)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_SECTION");
      dlBuilder.AppendString(groupName);
      dlBuilder.AppendInteger2(sectionId);
      return dlBuilder.ToString();
    }

    public static string RemoveStopClass(string stoplistName, string stopClass)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_STOPCLASS");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stopClass);
      return dlBuilder.ToString();
    }

    public static string RemoveStopTheme(string stoplistName, string stopTheme)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_STOPTHEME");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stopTheme);
      return dlBuilder.ToString();
    }

    public static string RemoveStopWord(string stoplistName, string stopWord)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_STOPWORD");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stopWord);
      return dlBuilder.ToString();
    }

    public static string RemoveStopWord(string stoplistName, string stopWord, string language)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_STOPWORD");
      dlBuilder.AppendString(stoplistName);
      dlBuilder.AppendString(stopWord);
      dlBuilder.AppendString(language);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// With only the lexer name the call has one argument. The two-argument overload adds the
    /// language as a quoted string.
    /// </summary>
    public static string RemoveSubLexer(string lexerName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_SUB_LEXER");
      dlBuilder.AppendString(lexerName);
      return dlBuilder.ToString();
    }

    public static string RemoveSubLexer(string lexerName, string language)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REMOVE_SUB_LEXER");
      dlBuilder.AppendString(lexerName);
      dlBuilder.AppendString(language);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// parameters goes in as one quoted literal with any apostrophes doubled. Its contents are not
    /// otherwise parsed.
    /// </summary>
    public static string ReplaceIndexMetadata(string indexName, string parameters)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("REPLACE_INDEX_METADATA");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(parameters);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// attributeValue is always sent as a quoted string, even when it looks numeric.
    /// SetAttribute("PREF", "ATTR", "10") writes '10', not 10.
    /// </summary>
    public static string SetAttribute(string preferenceName, string attributeName, string attributeValue)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("SET_ATTRIBUTE");
      dlBuilder.AppendString(preferenceName);
      dlBuilder.AppendString(attributeName);
      dlBuilder.AppendString(attributeValue);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Appends nothing, so the result is "BEGIN\n  CTX_DDL.SYNC_INDEX();\nEND;" with empty
    /// parentheses. ToString can be called on the new script at once because the constructor has
    /// already opened the argument list.
    /// </summary>
    public static string SyncIndex() {
      return CtxDdlBuilder.GetBuilder("SYNC_INDEX").ToString();
    }

    public static string SyncIndex(string indexName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("SYNC_INDEX");
      dlBuilder.AppendString(indexName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// memory is passed as a string literal, so a value such as 50M is written as '50M', not as a
    /// number.
    /// </summary>
    public static string SyncIndex(string indexName, string memory)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("SYNC_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(memory);
      return dlBuilder.ToString();
    }

    public static string SyncIndex(string indexName, string memory, string partitionName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("SYNC_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(memory);
      dlBuilder.AppendString(partitionName);
      return dlBuilder.ToString();
    }

    public static string SyncIndex(string indexName, string memory, string partitionName, int parallelDegree)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("SYNC_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(memory);
      dlBuilder.AppendString(partitionName);
      dlBuilder.AppendInteger2(parallelDegree);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// maxTime sits after parallelDegree, so a null maxTime gives …&lt;sep&gt;2&lt;sep&gt;NULL).
    /// parallelDegree has no null form, so a caller who wants to reach maxTime must supply a number
    /// for it.
    /// </summary>
    public static string SyncIndex(string indexName, string memory, string partitionName, int parallelDegree, int? maxTime)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("SYNC_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(memory);
      dlBuilder.AppendString(partitionName);
      dlBuilder.AppendInteger2(parallelDegree);
      dlBuilder.AppendNullableInteger(maxTime);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Worked example: SyncIndex("IDX", null, null, 2, 60, 1) writes
    /// ('IDX'&lt;sep&gt;NULL&lt;sep&gt;NULL&lt;sep&gt;2&lt;sep&gt;60&lt;sep&gt;1). locking is a
    /// plain int written as digits in sixth place.
    /// </summary>
    public static string SyncIndex(string indexName, string memory, string partitionName, int parallelDegree, int? maxTime, int locking)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("SYNC_INDEX");
      dlBuilder.AppendString(indexName);
      dlBuilder.AppendString(memory);
      dlBuilder.AppendString(partitionName);
      dlBuilder.AppendInteger2(parallelDegree);
      dlBuilder.AppendNullableInteger(maxTime);
      dlBuilder.AppendInteger2(locking);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Takes the preference and the attribute name only. No value is appended, unlike SetAttribute.
    /// </summary>
    public static string UnsetAttribute(string preferenceName, string attributeName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("UNSET_ATTRIBUTE");
      dlBuilder.AppendString(preferenceName);
      dlBuilder.AppendString(attributeName);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// The UpdatePolicy overloads use the same argument order as CreatePolicy, and null again
    /// writes NULL so that later arguments keep their positions.
    /// </summary>
    public static string UpdatePolicy(string policyName)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("UPDATE_POLICY");
      dlBuilder.AppendString(policyName);
      return dlBuilder.ToString();
    }

    public static string UpdatePolicy(string policyName, string filter)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("UPDATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      return dlBuilder.ToString();
    }

    public static string UpdatePolicy(string policyName, string filter, string sectionGroup)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("UPDATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      dlBuilder.AppendString(sectionGroup);
      return dlBuilder.ToString();
    }

    public static string UpdatePolicy(string policyName, string filter, string sectionGroup, string lexer)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("UPDATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      dlBuilder.AppendString(sectionGroup);
      dlBuilder.AppendString(lexer);
      return dlBuilder.ToString();
    }

    public static string UpdatePolicy(string policyName, string filter, string sectionGroup, string lexer, string stoplist)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("UPDATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      dlBuilder.AppendString(sectionGroup);
      dlBuilder.AppendString(lexer);
      dlBuilder.AppendString(stoplist);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// The full six-argument form. With every optional argument null it writes the policy name
    /// followed by five NULLs.
    /// </summary>
    public static string UpdatePolicy(string policyName, string filter, string sectionGroup, string lexer, string stoplist, string wordlist)
    {
      CtxDdlScript dlBuilder = CtxDdlBuilder.GetBuilder("UPDATE_POLICY");
      dlBuilder.AppendString(policyName);
      dlBuilder.AppendString(filter);
      dlBuilder.AppendString(sectionGroup);
      dlBuilder.AppendString(lexer);
      dlBuilder.AppendString(stoplist);
      dlBuilder.AppendString(wordlist);
      return dlBuilder.ToString();
    }

    /// <summary>
    /// Returns a new script on every call, never a cached one. A CtxDdlScript accumulates text and
    /// a first-argument flag, so reusing one would splice the arguments of two calls into one
    /// block. Every public method goes through here.
    /// </summary>
    private static CtxDdlScript GetBuilder(string procedureName) {
      return new CtxDdlScript(procedureName);
    }
  }
}
