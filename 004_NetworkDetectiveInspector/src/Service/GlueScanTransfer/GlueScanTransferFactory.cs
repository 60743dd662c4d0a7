using System;
using System.ServiceModel;
using System.Linq;
using NetworkDetectiveInspector.Service.GlueScanTransfer.Interfaces;

namespace NetworkDetectiveInspector.Service.GlueScanTransfer
{
    //handles setting up the message that will send the glue scan off to the server
    [MessageContract]
    public class GlueScanRequest
    {
        [MessageHeaderAttribute]
        public string Cipher { get; set; }

        [MessageHeaderAttribute]
        public string Domain { get; set; }


        [MessageHeaderAttribute]
        public string JobKey { get; set; }


        [MessageHeaderAttribute]
        public string Filename { get; set; }

        [MessageBodyMember]
        public byte[] Contents { get; set; }

        [MessageBodyMember]
        public string Error { get; set; }

    }

    //handles receiving message back from the server
    [MessageContract]
    public class GlueScanResponse
    {
        [MessageHeaderAttribute]
        public string Cipher { get; set; }

        [MessageHeaderAttribute]
        public string Domain { get; set; }


        [MessageHeaderAttribute]
        public string JobKey { get; set; }


        [MessageHeaderAttribute]
        public string Filename { get; set; }

        [MessageBodyMember]
        public byte[] Contents { get; set; }

        [MessageBodyMember]
        public string Error { get; set; }

    }

    //handles the configuration and authentication for talking to the server
    //especially the part about the server being https
    public class GlueScanTransferFactory
    {
        public IGlueScanTransfer Create(string hostname)
        {
            BasicHttpsBinding myBinding = new BasicHttpsBinding();
            // 1,000,000 ms is 16 min 40 s, and the same value is used for both opening and
            // sending.
            myBinding.SendTimeout = new TimeSpan(0, 0, 0, 0, 1000000);
            myBinding.OpenTimeout = new TimeSpan(0, 0, 0, 0, 1000000);
            // Raised to Int32.MaxValue because WCF's default 64 KB message size and small reader
            // quotas would reject large scan files.
            myBinding.MaxReceivedMessageSize = System.Int32.MaxValue;
            myBinding.ReaderQuotas.MaxStringContentLength = System.Int32.MaxValue;
            myBinding.ReaderQuotas.MaxDepth = System.Int32.MaxValue;
            myBinding.ReaderQuotas.MaxArrayLength = System.Int32.MaxValue;
            // MTOM sends Contents as a binary attachment instead of base64 text, so the service
            // endpoint must use the same encoding.
            myBinding.MessageEncoding = WSMessageEncoding.Mtom;

            //This ensures that messages sent to the GlueScanTransfer service are https secure
            myBinding.Security.Mode = BasicHttpsSecurityMode.Transport;

            // hostname goes between the scheme and a fixed path, so pass a bare host or host:port.
            EndpointAddress myAddress = new EndpointAddress("https://" + hostname + "/remotewcf/GlueScanTransfer.svc");
            var cf = new ChannelFactory<IGlueScanTransfer>(myBinding, myAddress);
            // The channel opens on its first call.
            IGlueScanTransfer client = cf.CreateChannel();
            // The factory is closed with its channel, so closing the channel releases both.
            ((IClientChannel)client).Closed += (sender, e) => cf.Close();

            return client;
        }
    }
}
