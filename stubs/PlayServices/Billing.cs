// Stands in for the store's billing service: every purchase answers unpaid, unless a test has set
// the answer with SetAnswerForTests.
using System;
using UnityEngine;

namespace PlayServices
{
    public static class Billing
    {
        private static bool paid;

        public static void SetAnswerForTests(bool paid)
        {
            Billing.paid = paid;
        }

        public static void Purchase(string productId, Action<bool, string> onAnswer)
        {
            Debug.Log("Billing: purchase of " + productId + (paid ? " paid" : " unpaid"));
            onAnswer(paid, paid ? null : "The purchase of " + productId + " was not paid.");
        }
    }
}
