// Stand-in for Unity IAP's UnityEngine.Purchasing.Extension.IPurchasingModule.
namespace UnityEngine.Purchasing.Extension
{
    /// <summary>
    /// Declares no members here, unlike Unity IAP's interface, which requires a Configure method.
    /// </summary>
    public interface IPurchasingModule
    {
    }
}
