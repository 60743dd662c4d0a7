using NetworkDetectiveInspector.AwsScanByIpTransferService;
using System.ServiceModel;
using NetworkDetectiveInspector.Properties;

namespace NetworkDetectiveInspector.AwsScanByIpTransferService
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AwsScanByIpResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class AwsScanByIpResponse
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Guid;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string IpAddress;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[][] Contents;
        
        public AwsScanByIpResponse()
        {
        }
        
        public AwsScanByIpResponse(string Guid, string IpAddress, byte[][] Contents)
        {
            this.Guid = Guid;
            this.IpAddress = IpAddress;
            this.Contents = Contents;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AwsScanByIpTransferServiceClient : System.ServiceModel.ClientBase<IAwsScanByIpTransferService>, IAwsScanByIpTransferService
    {
        
        public AwsScanByIpTransferServiceClient()
        {
        }
        
        public AwsScanByIpTransferServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public AwsScanByIpTransferServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public AwsScanByIpTransferServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public AwsScanByIpTransferServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AwsScanByIpResponse IAwsScanByIpTransferService.GetAwsScan(AwsScanByIpRequest request)
        {
            return base.Channel.GetAwsScan(request);
        }
        
        public void GetAwsScan(ref string Guid, ref string IpAddress, ref byte[][] Contents)
        {
            AwsScanByIpRequest inValue = new AwsScanByIpRequest();
            inValue.Guid = Guid;
            inValue.IpAddress = IpAddress;
            inValue.Contents = Contents;
            AwsScanByIpResponse retVal = ((IAwsScanByIpTransferService)(this)).GetAwsScan(inValue);
            Guid = retVal.Guid;
            IpAddress = retVal.IpAddress;
            Contents = retVal.Contents;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AwsScanByIpResponse IAwsScanByIpTransferService.PutAwsScan(AwsScanByIpRequest request)
        {
            return base.Channel.PutAwsScan(request);
        }
        
        public void PutAwsScan(ref string Guid, ref string IpAddress, ref byte[][] Contents)
        {
            AwsScanByIpRequest inValue = new AwsScanByIpRequest();
            inValue.Guid = Guid;
            inValue.IpAddress = IpAddress;
            inValue.Contents = Contents;
            AwsScanByIpResponse retVal = ((IAwsScanByIpTransferService)(this)).PutAwsScan(inValue);
            Guid = retVal.Guid;
            IpAddress = retVal.IpAddress;
            Contents = retVal.Contents;
        }
    }
}
