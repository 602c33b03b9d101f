/*
 * Opens a guest's options popup on the map and checks it against the test server: the push switch,
 * the hidden unregistration button and coupon redemption. A second test checks that the coupon
 * button is absent when the server has no coupons. OpenOptions clicks the settings button, waits,
 * and returns the popup's component so its buttons can be read.
 */
using System;
using System.Diagnostics;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OptionsTests
	{
		const string OPTION = "OutGameUI/m_outGameTransform/PanelPopupOption(Clone)";
		const string COUPON = "OutGameUI/m_outGameTransform/PanelPopupCoupon(Clone)";

		static PanelPopupOption OpenOptions(Host host)
		{
			host.Execute("click OutGameUI/panelOutGameUI/bottomUI/m_BtnSetting");
			host.Wait(2);
			return host.Find(OPTION).GetComponent<PanelPopupOption>();
		}

		[Fact]
		public void AGuestsOptionsSwitchPushOnTheServerHideUnregistrationAndRedeemACoupon()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				PanelPopupOption option = OpenOptions(host);
				// A guest's unregistration button is inactive.
				Assert.False(option.btnUnRegistration.activeSelf);

				// The switch shows what the server's reply set.
				host.Execute("click " + OPTION + "/btnAlarm");
				host.Wait(2);
				// Both the option and the sprite are read after the wait, so they show the state
				// set by the server's reply.
				Assert.False(OptionManager.Instance.isAlarm);
				Assert.Equal("option_off", host.Find(OPTION + "/btnAlarm").GetComponent<UISprite>().spriteName);

				// No code, then a code the server doesn't know: refused, no cash.
				int cash = AccountManager.Instance.MainPlayer.cash.Value;
				host.Execute("click " + OPTION + "/btnCoupon");
				// An empty code and an unknown one get the same refusal. Each message is closed
				// with btnCenterOk before the next try.
				foreach (string code in new[] { "", "NOPE" })
				{
					host.Execute("type " + COUPON + "/input " + code);
					host.Execute("click " + COUPON + "/btnOk");
					host.Wait(1);
					Assert.Equal("This coupon is not valid.", host.Find("UICamera/PanelPopupMsg(Clone)/label").GetComponent<UILabel>().text);
					host.Execute("click UICamera/PanelPopupMsg(Clone)/btnCenterOk");
				}
				Assert.Equal(cash, AccountManager.Instance.MainPlayer.cash.Value);

				// Closing clears the field; WELCOME gives its 10 and closes the popup.
				host.Execute("click " + COUPON + "/btnExit");
				host.Execute("click " + OPTION + "/btnCoupon");
				host.Execute("type " + COUPON + "/input WELCOME");
				host.Execute("click " + COUPON + "/btnOk");
				host.Wait(2);
				Assert.Equal(cash + 10, AccountManager.Instance.MainPlayer.cash.Value);
				// host.Find throws ArgumentException once the coupon popup has closed.
				Assert.Throws<ArgumentException>(() => host.Find(COUPON));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void WithoutCouponCodesOnTheServerTheOptionsHaveNoCouponButton()
		{
			// StartGame's server is launched with the variable empty, meaning no coupon codes. The
			// variable is removed right after, so later starts are unaffected.
			Environment.SetEnvironmentVariable("GAME_SERVER_COUPONS", "");
			Host host = StartTests.StartGame(out Process server);
			Environment.SetEnvironmentVariable("GAME_SERVER_COUPONS", null);
			try
			{
				Assert.False(OpenOptions(host).btnCoupon.activeSelf);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}
	}
}
