/*
 * Parameter wrappers that expose ADO.NET parameters through the Reporting Services interfaces.
 * Name and Value pass straight through to the wrapped parameter. The multi-value wrapper keeps its
 * Values array on the wrapper itself. ParameterWrapper, the sealed type the command analyzer
 * creates, also makes the wrapped parameter public.
 */
using Microsoft.ReportingServices.DataProcessing;

namespace Devart.Data.ReportingServices
{

    internal class DataParameterWrapper : 
      BaseDataWrapper, IDataParameter 
    {

    protected internal DataParameterWrapper(System.Data.IDataParameter @underlying) 
      : base(@underlying) 
    {
    }

    string IDataParameter.ParameterName 
    {
      get 
      {
        return this.GetUnderlyingParameter().ParameterName;
      }
      set 
      {
        this.GetUnderlyingParameter().ParameterName = value;
      }
    }

    /// <summary>
    /// Casts the stored object each time it is called, so it fails if the wrapper was built around
    /// something that is not an IDataParameter.
    /// </summary>
    protected internal System.Data.IDataParameter GetUnderlyingParameter()
    {
      return ((System.Data.IDataParameter)UnderlyingObject);
    }

    object IDataParameter.Value 
    {
      get 
      {
        return this.GetUnderlyingParameter().Value;
      }
      set 
      {
        this.GetUnderlyingParameter().Value = value;
      }
    }
  }

    internal partial class MultiValueParameterWrapper : 
      DataParameterWrapper,
      IDataMultiValueParameter 
    {

        public MultiValueParameterWrapper(System.Data.IDataParameter @underlying) 
          : base(@underlying)
        {
        }
        /// <summary>
        /// Values is only stored here and is never copied to the wrapped parameter's Value.
        /// </summary>
        object[] IDataMultiValueParameter.Values 
        {
            get
            {
                return this.values;
            }
            set
            {
                this.values = value;
            }
        }
    }

    internal sealed class ParameterWrapper : 
      MultiValueParameterWrapper
    {

        internal ParameterWrapper(System.Data.IDataParameter @underlying) 
          : base(@underlying)
        {
        }

        /// <summary>
        /// Hides the protected internal base method with a public one that performs the same cast.
        /// </summary>
        public new System.Data.IDataParameter GetUnderlyingParameter()
        {
            return ((System.Data.IDataParameter)UnderlyingObject);
        }
    }
}
