/*
 * Redeems a reward claim token with a remote claims endpoint and adds the returned items to the
 * local player's inventory. RedeemClaimToken posts to a URL built from the user id and token. The
 * response callback decodes the reply and reports one outcome as a GameClaimService event:
 * Success, InventoryError, MalformedData or Failed. The inventory is read once in the constructor
 * from the local player profile, so App.LocalPlayer must exist before a GameService is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Content;
using LanroNix.Utilities;

public class GameService
{	
	private IHttp http;
	private string endpoint;
	private string product;
	private IPlayerInventory playerInventory;

	public GameService(IHttp iHttp)
	{
		Logger.SetFormat ("GameClaimService", Logger.FormatStyle.Green);

		http = iHttp;
		endpoint = "https://claims.example/claim/api/v1/products";
		product = "sandbox";
		playerInventory = App.LocalPlayer.Profile.GetInventory ();	
	}
							
	public void RedeemClaimToken(string userId, string claimToken)
	{		
        // The user id and token go into the path as given; for example, user u1 and token t9 give
        // .../products/sandbox/users/u1/tokens/t9.
        string url = endpoint + "/" + product + "/users/" + userId + "/tokens/" + claimToken;

        var headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";

        // All claim data travels in the URL; the body is a single space.
        http.Post (url, " ", delegate(int status, string responseBody) 
		    {            
			    if (200 == status) 
                {                                    
				    Hashtable json = JSON.JsonDecode (responseBody) as Hashtable;
				    if (null != json) 
                    {						
                        var encodedItem = json["item"] as string;
                        // The item field holds JSON encoded twice: decoding it once yields a
                        // string, and decoding that string yields the Hashtable of item keys to
                        // amounts.
                        var item = JSON.JsonDecode(encodedItem) as string;
                        var itemJson = JSON.JsonDecode(item) as Hashtable;
                        if (null == itemJson)
                        {
                            App.Instance.EventManager.SendEvent<Bejeweled.Events.GameClaimService> (new Bejeweled.Events.GameClaimService (){ Status = Bejeweled.Events.GameClaimService.ClaimResult.MalformedData });
                            return;
                        }

                        bool inventoryAdded = true;
                        // The inventory is expected to be a Hashtable.
                        foreach (DictionaryEntry entry in itemJson)
                        {
                            // Because && short-circuits, once one item fails to be added the
                            // remaining entries are not added, and the result is InventoryError.
                            inventoryAdded = inventoryAdded && AddRewardToInventory((string)entry.Key, (int)entry.Value);
                        }					

                        if (inventoryAdded)
						{							
							App.Instance.EventManager.SendEvent<Bejeweled.Events.GameClaimService> (new Bejeweled.Events.GameClaimService (){ Status = Bejeweled.Events.GameClaimService.ClaimResult.Success });						
						}
						else
						{
							App.Instance.EventManager.SendEvent<Bejeweled.Events.GameClaimService> (new Bejeweled.Events.GameClaimService (){ Status = Bejeweled.Events.GameClaimService.ClaimResult.InventoryError });														
						}
					} 
					else 
					{						
						App.Instance.EventManager.SendEvent<Bejeweled.Events.GameClaimService> (new Bejeweled.Events.GameClaimService (){ Status = Bejeweled.Events.GameClaimService.ClaimResult.MalformedData });										
					}
				} 
				else 
				{					
					App.Instance.EventManager.SendEvent<Bejeweled.Events.GameClaimService> (new Bejeweled.Events.GameClaimService (){ Status = Bejeweled.Events.GameClaimService.ClaimResult.Failed });									
				}
			}, 
            headers);
	}

    /// <summary>
    /// Resolves the key to an inventory item and treats a zero return from AddInventory as failure.
    /// </summary>
    private bool AddRewardToInventory(string key, int amount)
    {
        var item = InventoryItems.FromKey(key);
        return playerInventory.AddInventory(item, amount) != 0;
    }
}
