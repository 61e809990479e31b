/*
 * Holds one cross-promo entry: its id and index, plus a link, URL, enabled flag, size and name
 * read from a parsed JSON dictionary.
 */
using System.Collections.Generic;

[System.Serializable]
public class CrossPromoObject
{
	public string ad_id;
	public int index;
	public string storeLink;
	public string url;
	public bool enabled;
	public int width;
	public int height;
    public string gifName;

	public CrossPromoObject (string ad_id, int index, Dictionary<string, object> dic)
	{
		this.ad_id = ad_id;
		this.index = index;

		storeLink = PTXPromoDataParser.GetPropertyAsString (dic, "storelink");
		url = PTXPromoDataParser.GetPropertyAsString (dic, "url");
		// The last argument in each of these calls is the value used for enabled, width or height
		// when the property is not read.
		enabled = PTXPromoDataParser.GetPropertyAsBool (dic, "enabled", false);
		width = PTXPromoDataParser.GetPropertyAsInt (dic, "width",0);
		height = PTXPromoDataParser.GetPropertyAsInt (dic, "height",0);
        gifName = PTXPromoDataParser.GetPropertyAsString(dic, "name");
    }

}
