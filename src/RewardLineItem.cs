/*
 * Fills one reward row: the rank text, plus cash and premium amounts with digit grouping. Each
 * amount's icon is shown only when that amount is positive.
 */
using UnityEngine;

public class RewardLineItem : MonoBehaviour 
{
	public UILabel RankLabel;
	public UILabel CashLabel;
	public UILabel PremiumLabel;
	public UISprite CashIcon;
	public UISprite PremiumIcon;

	void Start()
	{
	
	}

	public void SetBlank()
	{
		string dash = iLoc.T("???");
		PremiumLabel .text = dash;
		CashLabel.text = dash;
	}
	
	public void SetData( int CashAmount, int PremiumAmount , string rankText = "")
	{
		// An empty rankText leaves whatever rank text the label already had.
		if (rankText != string.Empty) 
		{
			RankLabel.text = iLoc.T(rankText);
		}
		
		if (PremiumAmount>0) 
		{
			PremiumIcon.enabled = true;
			
			PremiumLabel.text = PremiumAmount.ToString("N0");
		}
		else
		{
			PremiumIcon.enabled = false;
			
			PremiumLabel.text = " ";
		}
		
		// Joins the two amounts only when both are positive. For example, 500 premium and 1200
		// cash gives "500 + " then "1,200".
		if (PremiumAmount>0&&CashAmount>0) 
		{
			PremiumLabel.text += " + ";
		}
		
		if (CashAmount>0) 
		{
			CashIcon.enabled = true;
			
			CashLabel.text = CashAmount.ToString("N0");
		}
		else
		{
			CashIcon.enabled = false;
			
			CashLabel.text = " ";
		}
	}
}
