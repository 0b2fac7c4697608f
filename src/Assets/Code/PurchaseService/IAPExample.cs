/*
 * An immediate-mode test panel, redrawn on every OnGUI pass, that polls PurchaseService.Instance
 * for readiness, offers one buy button for the serialized product ID, and prints the status and
 * result text. Pressing buy hands the service a callback that records the result and the
 * fulfillment action it receives. A Fulfill button then appears, and pressing it runs that action
 * once and clears it.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace QuameVio.Purchasing.Example
{
    public class IAPExample : MonoBehaviour
    {
        /// <summary>
        /// Latches true the first time PurchaseEnabled returns true and is never reset, so the buy
        /// row stays active afterwards.
        /// </summary>
        private bool m_initReturned = false;
        /// <summary>
        /// Set when buy is pressed and cleared only inside the purchase callback, so no second
        /// purchase can be started from this panel while one is outstanding.
        /// </summary>
        private bool m_buyActive = false;
        /// <summary>
        /// Non-null only between a purchase result and a press of Fulfill; while set, the Fulfill
        /// button is drawn.
        /// </summary>
        private Action FulfillmentAction;

        [SerializeField]
        private string m_testProductID = "com.examplestudio.examplegame.coinpack1";

        private string m_initStatus = "Not inited yet";
        private string m_purchaseStatus = "Not tried.";
        private string m_purchaseResult = "no result";

        private void OnGUI()
        {
            const int h = 60;

            int x = 0;
            int y = 0;

            x += 30;
            y += 30;

            // Polled on every OnGUI call; the buttons in this block have empty bodies and only
            // display the state.
            if (!PurchaseService.Instance.PurchaseEnabled())
            {
                if(GUI.Button(new Rect(x,y,150,h), "Waiting for init."))
                {

                }
                m_initStatus = "Waiting for Init";
            }
            else
            {
                if (GUI.Button(new Rect(x,y,150,h), "Inited"))
                {

                }

                m_initReturned = true;
                m_initStatus = "Initialization complete";
            }
            // Layout example: x starts at 30, moves by 180 to 210 for the label, then by 60 to 270
            // for the status text.
            x += (h * 3);
            GUI.Label(new Rect(x,y,70,h),"STATUS:");
            x += h;
            GUI.Label(new Rect(x, y, 300, h), m_initStatus);


            x = 30;
            y += (h * 2);

            // Order of checks: waiting for init comes first, then a pending purchase, and only
            // then the buy button.
            if (!m_initReturned)
            {
                if (GUI.Button(new Rect(x, y, 150, h), "Wait for Init"))
                {

                }
            }
            else if (m_buyActive)
            {
                if (GUI.Button(new Rect(x, y, 150, h), "Wait for Purchase"))
                {

                }
            }
            else

                if (GUI.Button(new Rect(x, y, 150, h), "Buy Test"))
                {
                    m_buyActive = true;

                    m_purchaseStatus = "Running right now";
                    Action<string, Product, bool, Action> purchaseAction = (sku, product, wasSuccessful, fulfillmentAction) =>
                    {
                        LogIt.Log("Purchase Product - wasSuccessful: " + wasSuccessful + ". sku: " + sku + ". product: " + product);
                        m_purchaseStatus = "Result wasSuccessful: " + wasSuccessful;
                        m_purchaseResult = product.ToString();
                        m_buyActive = false;

                        // The action is stored rather than run, so the purchase stays pending
                        // until Fulfill is pressed.
                        FulfillmentAction = fulfillmentAction;
                    };
                    PurchaseService.Instance.PurchaseProduct(m_testProductID, purchaseAction);
                }

            x += 200;
            GUI.Label(new Rect(x, y, 100, h), "PURCHASE:");
            x += h;
            GUI.Label(new Rect(x, y, 300, h), m_purchaseStatus);

            x = 50;
            y += (2 * h);
            GUI.Label(new Rect(x, y, 200, h), "PURCHASE DATA:");
            y += h;
            GUI.Label(new Rect(x, y, 800, (4 * h)), m_purchaseResult);
            if(FulfillmentAction != null)
            {
                y += h;
                if(GUI.Button(new Rect(x, y, 150, h), "Fulfill"))
                {
                    FulfillmentAction();
                    // Cleared so the button disappears and the action cannot run twice.
                    FulfillmentAction = null;
                    LogIt.Log(this, "Fulfilled last purchase! Should now be able to purchase again.");
                }
            }
        }
    }
}
