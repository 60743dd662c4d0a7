using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Linq;
using NetworkDetectiveInspector.Service.ConnectorTransfer.Interfaces;

namespace NetworkDetectiveInspector.Service.ConnectorTransfer
{
    //handles setting up the message that will send the connector report off to the server
    [MessageContract]
    [ServiceKnownType(typeof(Metadata))]
    public class ConnectorRequest
    {
        [MessageHeaderAttribute]
        public string Cipher { get; set; }

        [MessageHeaderAttribute]
        public string Domain { get; set; }


        [MessageHeaderAttribute]
        public string ConnectorId { get; set; }

        [MessageHeaderAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Metadata goes in a SOAP header, so only Contents, the single body member, gets MTOM
        /// binary encoding.
        /// </summary>
        [MessageHeaderAttribute]
        public List<Metadata> Metadata { get; set; }

        [MessageBodyMember]
        public byte[] Contents { get; set; }

    }

    //handles receiving message back from the server
    [MessageContract]
    [ServiceKnownType(typeof(Metadata))]
    public class ConnectorResponse
    {

        [MessageHeaderAttribute]
        public string Cipher { get; set; }

        [MessageHeaderAttribute]
        public string Domain { get; set; }


        [MessageHeaderAttribute]
        public string ConnectorId { get; set; }


        [MessageHeaderAttribute]
        public string Name { get; set; }


        [MessageHeaderAttribute]
        public List<Metadata> Metadata { get; set; }


        [MessageBodyMember]
        public byte[] Contents { get; set; }

    }

    //handles the configuration and authentication for talking to the server
    //especially the part about the server being https
    public class ConnectorTransferFactory
    {
        /// <summary>
        /// Uses the same binding settings as GlueScanTransferFactory. Keep each one matched to its
        /// own service's binding.
        /// </summary>
        public IConnectorTransfer Create(string hostname)
        {
            BasicHttpsBinding myBinding = new BasicHttpsBinding();
            // 1,000,000 ms is 16 min 40 s.
            myBinding.SendTimeout = new TimeSpan(0, 0, 0, 0, 1000000);
            myBinding.OpenTimeout = new TimeSpan(0, 0, 0, 0, 1000000);
            // Int32.MaxValue limits let large connector payloads past WCF's small default quotas.
            myBinding.MaxReceivedMessageSize = System.Int32.MaxValue;
            myBinding.ReaderQuotas.MaxStringContentLength = System.Int32.MaxValue;
            myBinding.ReaderQuotas.MaxDepth = System.Int32.MaxValue;
            myBinding.ReaderQuotas.MaxArrayLength = System.Int32.MaxValue;
            myBinding.MessageEncoding = WSMessageEncoding.Mtom;


            //This ensures that messages sent to the Connector_Transfer service are https secure
            myBinding.Security.Mode = BasicHttpsSecurityMode.Transport;

            // hostname must be a bare host or host:port, since the service path is fixed.
            EndpointAddress myAddress = new EndpointAddress("https://" + hostname + "/remotewcf/ConnectorTransfer.svc");
            var cf = new ChannelFactory<IConnectorTransfer>(myBinding, myAddress);
            IConnectorTransfer client = cf.CreateChannel();
            // The factory is closed with its channel, so closing the channel releases both.
            ((IClientChannel)client).Closed += (sender, e) => cf.Close();

            return client;
            
        }
    }

    /// <summary>
    /// This class has no data-contract attributes, so its public read/write properties are
    /// serialized. A list of these may repeat a key.
    /// </summary>
    public class Metadata
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

}
