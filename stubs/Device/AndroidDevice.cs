// Stand-in for the Android device side: the Java activity (GameSettingsAndroid.activityName) with its billing, dialogs, links, share and activity indicator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

namespace Device
{
	public class Dialog
	{
		public string Title, Message;
		public string[] Buttons;
		internal string CallbackObject;
		internal string[] Methods;
	}

	public static class AndroidDevice
	{
		public static readonly List<string> Record = new List<string>();
		public static bool IndicatorShown { get; private set; }
		static readonly List<Dialog> dialogs = new List<Dialog>();
		public static Dialog OpenDialog { get { return dialogs.LastOrDefault(); } }

		// Billing: purchases answer unpaid unless a test sets this; products bought while paid are owned from then on.
		internal static bool AnswerPurchasesPaid;
		// What the account holds (a test may add a purchase made elsewhere) and what was refunded: the product list reports both.
		internal static readonly HashSet<string> owned = new HashSet<string>(), refunded = new HashSet<string>();
		/// <summary>The host's run-time mapping: a product id the game asks about -> its (neutral) id in catalogue.json.</summary>
		public static readonly Dictionary<string, string> CatalogueIds = new Dictionary<string, string>();
		static string billingObject, listMethod, failMethod;
		static List<Dictionary<string, string>> catalogue;

		public static object CallStatic(string className, string method, object[] args)
		{
			switch (method + "/" + args.Length)
			{
				case "SetDebug/2": return null;
				case "InitInAppPurchases/5":
					billingObject = (string)args[2];
					listMethod = (string)args[3];
					failMethod = (string)args[4];
					ListProducts((string[])args[0]);
					return null;
				case "RedownloadProductList/2":
					ListProducts((string[])args[0]);
					return null;
				case "MakePurchase/3": Purchase((string)args[0], (string)args[1], (string)args[2]); return null;
				case "ShowDialogOK/3": return Show(args, 1, null, null);
				case "ShowDialogOK/5": return Show(args, 1, (string)args[3], (string)args[4]);
				case "ShowDialogOKCancel/6": return Show(args, 2, (string)args[4], (string)args[5], null);
				case "ShowDialogComplex/9":
				case "ShowDialog/9": return Show(args, 3, (string)args[5], (string)args[6], (string)args[7], (string)args[8]);
				// No apps are installed: the link opens its fallback URL, or the URL itself where there is none.
				case "OpenAppLink/4":
					Record.Add("link " + (string.IsNullOrEmpty((string)args[2]) ? args[1] : args[2]));
					return null;
				case "DoesAppPackageNameExist/1": return false;
				case "ShowShareList/3": Record.Add("share " + string.Join(" | ", args)); return null;
				case "ShowActivityIndicator/1": IndicatorShown = true; Record.Add("indicator show " + args[0]); return null;
				case "HideActivityIndicator/0": IndicatorShown = false; Record.Add("indicator hide"); return null;
			}
			throw new MissingMethodException(className, method + " with " + args.Length + " arguments");
		}

		/// <summary>Presses button n (0-based, in Buttons order) of the open dialog; false if there is no such button.</summary>
		public static bool Answer(int n)
		{
			Dialog d = OpenDialog;
			if (d == null || n < 0 || n >= d.Buttons.Length) return false;
			dialogs.Remove(d);
			Send(d.CallbackObject, d.Methods[n], null); // no value: the engine then calls the method with or without its one parameter
			return true;
		}

		/// <summary>Back to a fresh device: no dialogs, records, purchases or indicator (for tests).</summary>
		public static void Reset()
		{
			dialogs.Clear();
			Record.Clear();
			owned.Clear();
			refunded.Clear();
			IndicatorShown = false;
			AnswerPurchasesPaid = false;
			billingObject = listMethod = failMethod = null;
		}

		// args: title, message, then buttonCount button texts; methods pair with those buttons (null: no callback).
		static object Show(object[] args, int buttonCount, string callbackObject, params string[] methods)
		{
			Dialog d = new Dialog { Title = (string)args[0], Message = (string)args[1], CallbackObject = callbackObject };
			List<string> buttons = new List<string>(), calls = new List<string>();
			for (int i = 0; i < buttonCount; i++)
			{
				string text = (string)args[2 + i];
				if (string.IsNullOrEmpty(text)) continue;
				buttons.Add(text);
				calls.Add(methods == null ? null : methods[i]);
			}
			d.Buttons = buttons.ToArray();
			d.Methods = calls.ToArray();
			dialogs.Add(d);
			return null;
		}

		static void Send(string objectName, string method, object arg)
		{
			if (string.IsNullOrEmpty(objectName) || string.IsNullOrEmpty(method)) return;
			GameObject.Find(objectName)?.SendMessage(method, arg);
		}

		// catalogue.json: a test may take a product off (and put it back), as the store stops listing it.
		internal static List<Dictionary<string, string>> Catalogue
		{
			get
			{
				if (catalogue == null)
					catalogue = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(
						File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Device", "catalogue.json")));
				return catalogue;
			}
		}

		// The catalogue's entry for a product the game asks about, under the game's id; null if not listed.
		static Dictionary<string, string> Product(string sku)
		{
			string id;
			if (!CatalogueIds.TryGetValue(sku, out id)) id = sku;
			Dictionary<string, string> p = Catalogue.FirstOrDefault(e => e["productId"] == id);
			return p == null ? null : new Dictionary<string, string>(p) { ["productId"] = sku };
		}

		static void ListProducts(string[] skus)
		{
			// Google Play cannot be reached without a network: 2, service unavailable.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Send(billingObject, failMethod, "2");
				return;
			}
			var answer = new Dictionary<string, object>
			{
				["purchased"] = owned.ToArray(),
				["cancelled"] = refunded.ToArray(),
				["skuDetails"] = skus.Select(Product).Where(p => p != null).ToArray()
			};
			Send(billingObject, listMethod, JsonSerializer.Serialize(answer));
		}

		static void Purchase(string sku, string successMethod, string failureMethod)
		{
			string method, json;
			if (AnswerPurchasesPaid && Product(sku) != null)
			{
				owned.Add(sku);
				method = successMethod;
				json = JsonSerializer.Serialize(new Dictionary<string, string> { ["productId"] = sku });
			}
			else // 1: the user cancelled
			{
				method = failureMethod;
				json = JsonSerializer.Serialize(new Dictionary<string, object> { ["productId"] = sku, ["responseCode"] = 1 });
			}
			new GameObject("Google Play Purchase").AddComponent<PurchaseScreen>().Answer = () => Send(billingObject, method, json);
		}
	}

	// Google Play's purchase screen over the game: it answers a second after it opens.
	class PurchaseScreen : MonoBehaviour
	{
		internal Action Answer;

		IEnumerator Start()
		{
			yield return new WaitForSeconds(1f);
			Answer();
			Destroy(gameObject);
		}
	}
}
