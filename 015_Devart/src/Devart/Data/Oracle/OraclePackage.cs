using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Devart.Common;
using System.Data;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Represents an Oracle package and provides methods to call stored procedures from the package.
    /// </summary>
    [ResourceDescription("OraclePackage_Description")]
    [ToolboxItem(typeof(OraclePackageToolboxItem))]
    [Designer("Devart.Data.Oracle.Design.OraclePackageDesigner, Devart.Data.Oracle.Design")]
    [DesignerSerializer("Devart.Data.Oracle.Design.OraclePackageSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    public partial class OraclePackage : Component
    {
        /// <summary>
        /// While packageName is null every call throws from CheckEstablishPackageName, even though
        /// the PackageName getter reports an empty string.
        /// </summary>
        private string packageName;
        private OracleConnection connection;
        private string objectName;
        private OracleParameterCollection lastParameters;
        private bool connectionSet = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="OraclePackage"/> class.
        /// </summary>
        public OraclePackage()
        {
        }

        private bool IsConnectionSet()
        {
            return connectionSet || Connection != null;
        }

        /// <summary>
        /// Indicates the <see cref="OracleConnection"/> used by this <see cref="OraclePackage"/>.
        /// </summary>
		public OracleConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        /// <summary>
        /// Indicates the package name used when executing stored procedures.
        /// </summary>
        [Editor("Devart.Data.Oracle.Design.OraclePackageNameEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public string PackageName
        {
            get
            {
                if (packageName == null)
                    return string.Empty;
                return packageName;
            }
            set { packageName = value; }
        }

        /// <summary>
        /// Indicates the object name of the package; defaults to the site name.
        /// </summary>
        public string ObjectName
        {
            get
            {
                // An empty name falls back to the component's site name, so a component dropped in
                // a designer uses its designer name.
                if (StringUtil.isNull(objectName))
                {
                    if (Site != null)
                         return Site.Name;
                    return "";
                }
                return objectName; 
            }
            set
            {
                // Assignments are ignored while the component is sited, because the site name
                // rules then.
                if (Site == null)
                {
                    if (value == null) objectName = string.Empty;
                    else objectName = value;
                }
            }
        }

        /// <summary>
        /// Calls an Oracle stored procedure with the specified parameters.
        /// </summary>
        /// <param name="storedProcName">The name of stored procedure.</param>
        /// <param name="args">The parameter values.</param>
        /// <returns>Value of the ReturnValue parameter, if any.</returns>
        [Obsolete]
        public object CallProcedure(string storedProcName, params object[] args)
        {
            CheckEstablishPackageName();
            Connection.CheckOpen();
            
            if (storedProcName == null)
                throw new ArgumentException(ErrorMessages.GetString("ProcNameNotDef"));
            using (OracleCommand command = new OracleCommand(string.Concat(PackageName, ".", storedProcName), Connection))
            {
                CheckOraclePackageName(command);
                command.CommandType = CommandType.StoredProcedure;
                OracleCommandBuilder.DeriveParameters(command);
                int num;
                int num2;
                if (args != null)
                {
                    // Extra arguments beyond the derived parameter count are dropped. Fewer
                    // arguments leave the remaining parameters at their derived defaults.
                    num = args.Length;
                    if (num > command.Parameters.Count)
                        num = command.Parameters.Count;
                    for (num2 = 0; num2 < num; num2++)
                        command.Parameters[num2].Value = args[num2];
                }
                OracleParameter parameter = null;
                num = command.Parameters.Count;
                // If there is more than one return-value parameter, the last one found wins.
                for (int i = 0; i < num; i++)
                {
                    OracleParameter tparameter = command.Parameters[i];
                    if (tparameter.Direction == System.Data.ParameterDirection.ReturnValue)
                        parameter = tparameter;
                }
                command.ExecuteNonQuery();
                lastParameters = command.Parameters;
                if (parameter == null)
                    return null;
                else
                    return parameter.Value;
            }
        }

        
        /// <summary>
        /// Calls an Oracle stored procedure with the specified parameters and returns output values into the argument array.
        /// </summary>
        /// <param name="storedProcName">The name of stored procedure.</param>
        /// <param name="args">The parameter values; output and input/output values are stored back here.</param>
        public void InvokeProcedure(string storedProcName, params object[] args)
        {
            CallFunctionTyped(storedProcName, null, args);
        }

        /// <summary>
        /// Every argument is bound positionally as InputOutput and named p0, p1 and so on, so the
        /// procedure's own argument names are never consulted.
        /// </summary>
        public object CallFunctionTyped(string storedProcName, Type resType, params object[] args)
        {
            CheckEstablishPackageName();
            Connection.CheckOpen();

            if (storedProcName == null)
                throw new ArgumentException(ErrorMessages.GetString("ProcNameNotDef"));

            using (OracleCommand command = new OracleCommand(PackageName + "." + storedProcName, Connection))
            {
                CheckOraclePackageName(command);
                command.CommandType = System.Data.CommandType.StoredProcedure;
                if (args != null)
                    for (int index = 0; index < args.Length; index++)
                        command.Parameters.AddParameter("p" + index.ToString(), args[index]).Direction = ParameterDirection.InputOutput;
                OracleParameter parameter;
				if (resType != null)
				{                    
					parameter = new OracleParameter("RESULT", OracleUtils.TypeToOracleDbType(resType));
					parameter.Direction = ParameterDirection.ReturnValue;					
					// The result parameter is inserted at index 0, so it comes before the
					// positional arguments.
					command.Parameters.Insert(0, parameter);
				}
				else
				    parameter = null;

                command.ExecuteNonQuery();

                if (args != null)
                {
                    int i = 0;
                    int len = args.Length;

                    // Output values are copied back in order, skipping the result parameter. For
                    // example, with args of length 2 and a result, p0 and p1 go into args[0] and
                    // args[1].
                    foreach (OracleParameter oraParam in command.Parameters)
                    {
                        if (oraParam == parameter)
                            continue;

						if (i >= len)
                            break;

                        if (oraParam.Direction != ParameterDirection.Input)
                            args[i] = oraParam.Value;
                        i++;
                    }
                }

                lastParameters = command.Parameters;
                if (parameter == null)
                    return null;
                else
                    return parameter.Value;
            }
        }

        /// <summary>
        /// Calls an Oracle stored procedure with the specified parameters and returns the result parameter.
        /// </summary>
        /// <param name="storedProcName">The name of stored procedure.</param>
		/// <param name="parameters">The <see cref="OracleParameterCollection"/> with parameters values and directions.</param>
        /// <returns>Value of the "result" parameter of the stored procedure, if any.</returns>
		public object CallWithParameters(string storedProcName, OracleParameterCollection parameters)
		{
			return CallWithParameterCollection(storedProcName, parameters, false);
		}

        public object CallWithParameterCollection(string storedProcName, OracleParameterCollection parameters, bool inheritTransaction)
        {
            CheckEstablishPackageName();
            Connection.CheckOpen();

            if (storedProcName == null)
                throw new ArgumentException(ErrorMessages.GetString("ProcNameNotDef"));
            using (OracleCommand command = new OracleCommand(PackageName + "." + storedProcName, Connection))
            {
                CheckOraclePackageName(command);
                command.CommandType = System.Data.CommandType.StoredProcedure;
				if (inheritTransaction)
					command.Transaction = Connection.Transaction;
				foreach (OracleParameter p in parameters)
					command.Parameters.AddParameter(p);
                command.ExecuteNonQuery();
                OracleParameter parameter = null;
                // Only a parameter named exactly "result" is returned, whatever its direction.
                if (command.Parameters.Contains("result"))
                {
                    parameter = command.Parameters["result"];
                }
                if (parameter == null)
                    return null;
                else
                    return parameter.Value;
            }
        }

        /// <summary>
        /// Derives the parameters of an Oracle stored procedure.
        /// </summary>
        /// <param name="storedProcName">Specifies the name of stored procedure.</param>
        /// <returns>The derived parameters.</returns>
        public OracleParameterCollection GetProcedureParameters(string storedProcName)
        {
            CheckEstablishPackageName();
            Connection.CheckOpen();
            
            if (storedProcName == null)
                throw new ArgumentException(ErrorMessages.GetString("ProcNameNotDef"));
            using (OracleCommand command = new OracleCommand(PackageName + "." + storedProcName, Connection))
            {
                CheckOraclePackageName(command);
                command.CommandType = System.Data.CommandType.StoredProcedure;
                OracleCommandBuilder.DeriveParameters(command);
                return command.Parameters;
            }
        }

        /// <summary>
        /// Returns a <see cref="OracleParameterCollection" /> which contains the parameters of the last called stored procedure.
        /// </summary>
        public OracleParameterCollection LastParameters
        {
            get
            {
                // A parameter collection with no command is created lazily, so the property never
                // returns null before any call.
                if (lastParameters == null)
                    lastParameters = new OracleParameterCollection((OracleCommand)null);
                return lastParameters;
            }
        }

        /// <summary>
        /// Gets the value of package's variable.
        /// </summary>
        /// <param name="varName">Name of variable</param>
        /// <param name="dbType">The <see cref="OracleDbType" /> of the package variable.</param>
        /// <returns>The value of the variable.</returns>
        public object GetVariableValue(string varName, OracleDbType dbType)
        {
            CheckEstablishPackageName();

            if (varName == null)
                throw new ArgumentException(ErrorMessages.GetString("VarNameNotDef"));

            // The variable name is placed into the PL/SQL text, not bound as a parameter. Only the
            // value travels through the :value bind.
            using (OracleCommand command = new OracleCommand(string.Format("begin :value := {0}; end;", PackageName + "." + varName), Connection))
            {
                CheckOraclePackageName(command);
                OracleCommandBuilder.DeriveParameters(command);
                // DeriveParameters exposes :value. Its type and its Output direction come from the
                // caller because the block cannot describe them.
                command.Parameters["value"].OracleDbType = dbType;
                command.Parameters["value"].Direction = ParameterDirection.Output;
                command.ExecuteNonQuery();
                return command.Parameters["value"].Value;
            }
        }

        /// <summary>
        /// Sets the value of package's variable.
        /// </summary>
        /// <param name="varName">Name of variable</param>
        /// <param name="value">The value of variable.</param>
        public void SetVariableValue(string varName, object value)
        {
            CheckEstablishPackageName();

            if (varName == null)
                throw new ArgumentException(ErrorMessages.GetString("VarNameNotDef"));

            using (OracleCommand command = new OracleCommand(string.Format("begin {0} := :value; end;", PackageName + "." + varName), Connection))
            {
                CheckOraclePackageName(command);
                OracleCommandBuilder.DeriveParameters(command);
                command.Parameters["value"].Value = value;
                command.ExecuteNonQuery();
            }
        }

        private void CheckEstablishPackageName()
        {
            if (packageName == null)
                throw new InvalidOperationException(ErrorMessages.GetString("PackgeNameNotInit"));
        }

        private void CheckOraclePackageName(OracleCommand oraCmd)
        {
            // With no object name, a per-instance name is formed from the hash code, for example
            // "OraPackage12345".
            if (StringUtil.isNull(ObjectName))
                oraCmd.Name = "OraPackage" + GetHashCode();
            else oraCmd.Name = ObjectName;
        }
    }
}
