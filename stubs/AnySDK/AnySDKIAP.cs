// Stands in for the AnySDK payment plugin: no payment service is behind it, so a payment is never completed.
using System.Collections.Generic;
using UnityEngine;

namespace anysdk
{
    public class AnySDKIAP
    {
        public static void payForProduct(Dictionary<string, string> info)
        {
            string strId;
            info.TryGetValue("Product_Id", out strId);
            Debug.Log("AnySDKIAP.payForProduct " + strId + ": no payment service, unpaid");
        }
    }
}
