using System;
using System.Collections.Generic;

// The data that the Phoenix cloud, authentication and lobby services answer with, read by
// PhoenixSDK with JsonUtility: public fields, named as the JSON keys.

/// <summary>
/// The envelope of every answer: {"status":200,"code":0,"message":"","data":...}.
/// </summary>
[Serializable]
public class ResultMessage<T>
{
	public int status;
	public int code;
	public string message;
	public T data;
}

/// <summary>
/// Sign-in and server-time answers. time is milliseconds since the epoch, as text; expireDate is
/// "dd/MM/yyyy HH:mm:ss" (UTC).
/// </summary>
[Serializable]
public class TokenResult
{
	public string accessToken;
	public string refreshToken;
	public string expireDate;
	public string time;
	public string playerId;
}

[Serializable]
public class IOSRestorePurchaseItemData
{
	public string paymentId;
	public string sku;
	public string type;
	public int role;
}

/// <summary>
/// A purchase that the server holds for the player. platform is "google" or "apple", type is
/// "product" or "subscription".
/// </summary>
[Serializable]
public class PaymentItemDTO
{
	public string paymentId;
	public string sku;
	public string platform;
	public string type;
	public int role;
	public bool active;
}

/// <summary>
/// The player's game data record on the cloud; _id is the game data id.
/// </summary>
[Serializable]
public class CloudGameDataResult
{
	public string _id;
	public string gameInfoId;
	public string playerId;
	public long createdAt;
}

[Serializable]
public class CloudGameDataCollection
{
	public CloudGameDataResult[] datas;
}

/// <summary>
/// A cloud save cell; _id is the cell id.
/// </summary>
[Serializable]
public class CloudCellDataResult
{
	public string _id;
	public string gameDataId;
	public int hoursNumber;
	public string platformOs;
	public long updatedAt;
	public int size;
	public string fileUrl;
}

[Serializable]
public class CloudCellCollection
{
	public List<CloudCellDataResult> datas;
}

[Serializable]
public class CloudCellUploadResult
{
	public string _id;
	public string gameCellId;
	public int size;
	public string fileUrl;
}

[Serializable]
public class CloudControllerConfigResult
{
	public string _id;
	public string gameDataId;
	public int size;
	public long updatedAt;
	public string fileUrl;
}

[Serializable]
public class CloudControllerConfigUploadResult
{
	public string _id;
	public int size;
	public string fileUrl;
}

/// <summary>
/// A cloud save cell as the save calls answer it. status is "CREATED", "UPLOADED" or "DELETED",
/// or NOT_UPLOADED when the client skipped the upload.
/// </summary>
[Serializable]
public class GameCellDTO
{
	public string gameCellId;
	public string status;
	public string lang;
	public bool cheat;
	public int category;
	public int platform;
	public string checksum;
	public int hoursNumber;
	public long updateDate;
	public int size;
	public string fileUrl;
}

/// <summary>
/// One entry of the cloud save list: the cell and where to download its data.
/// </summary>
[Serializable]
public class GameCellDownloadDTO : GameCellDTO
{
}

[Serializable]
public class GameCellDownloadDTOCollection
{
	public List<GameCellDownloadDTO> data;
}

/// <summary>
/// The price of an item on a platform, as the store shows it (e.g. "$4.99").
/// </summary>
[Serializable]
public class PremiumPrice
{
	public string itemSku;
	public int platform;
	public string price;
	public string currencyCode;
}

/// <summary>
/// The answer to the version check: whether a newer version exists, whether it must be
/// installed, the newest version number and where to get it.
/// </summary>
[Serializable]
public class ForceUpdateResponse
{
	public bool isNewVersion;
	public bool forceUpdate;
	public int latestVersion;
	public string storeUrl;
}
