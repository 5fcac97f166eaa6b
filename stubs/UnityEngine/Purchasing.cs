// Stand-in for the Unity engine's in-app purchasing (UnityEngine.Purchasing) behind the buy buttons.
// There is no store here: every purchase is answered unpaid, and onPurchaseComplete is never sent.
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public UnityEvent onPurchaseComplete = new UnityEvent();
        public UnityEvent onPurchaseFailed = new UnityEvent();

        public void PurchaseProduct()
        {
            System.Console.WriteLine("Store: " + productId + " not paid");
            onPurchaseFailed.Invoke();
        }
    }
}
