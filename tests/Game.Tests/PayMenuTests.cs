/*
 * Adds the Pay example component to a new object, types a product, presses Call Pay and runs one
 * OnGUI pass. The test then checks the payment that the Facebook canvas recorded and the unpaid
 * response.
 */
using Facebook.Unity;
using Facebook.Unity.Example;
using UnityEngine;
using Xunit;

/// <summary>The Facebook SDK's example Pay menu, with the test as its example scene.</summary>
public class PayMenuTests
{
    [Fact]
    public void CallPaySendsTheTypedProductAndHandsOnTheUnpaidAnswer()
    {
        var menu = (MenuBase)new GameObject("Pay").AddComponent(typeof(Game).Assembly.GetType("Facebook.Unity.Example.Pay"));

        menu.Type("Product: ", "coins_1000");
        menu.Press("Call Pay");
        Engine.SendMessage(menu, "OnGUI");

        Assert.Equal("coins_1000", FB.Canvas.payments[FB.Canvas.payments.Count - 1]);
        Assert.StartsWith("Error Response: payment was not completed", menu.LastResponse);
        Assert.Contains("\"product\":\"coins_1000\"", menu.LastResponse);
    }
}
