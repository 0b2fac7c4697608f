// Stand-in for Unity IAP's UnityEngine.Purchasing.Security.CrossPlatformValidator (PurchaseService declares a field of it, unused).
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
    }
}
