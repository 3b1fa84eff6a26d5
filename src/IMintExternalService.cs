/*
 * Declares a WCF service contract with one operation returning a stream.
 */
namespace MintES
{
    using System.ServiceModel;

    [ServiceContract]
    public interface IMintExternalService
    {
        [OperationContract]
        System.IO.Stream MintES(MintESFn mes);
    }
}
