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
}

/// <summary>
/// A purchase that the server holds for the player.
/// </summary>
[Serializable]
public class PaymentItemDTO
{
	public string paymentId;
	public string sku;
}

/// <summary>
/// The player's game data record on the cloud; _id is the game data id.
/// </summary>
[Serializable]
public class CloudGameDataResult
{
	public string _id;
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
	public int hoursNumber;
	public string platformOs;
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
}

[Serializable]
public class CloudControllerConfigResult
{
	public string _id;
	public string gameDataId;
	public int size;
}

[Serializable]
public class CloudControllerConfigUploadResult
{
	public string _id;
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
	public string checksum;
	public int hoursNumber;
	public long updateDate;
}

/// <summary>
/// One entry of the cloud save list.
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
	public string price;
}

/// <summary>
/// The answer to the version check: whether a newer version exists and whether it must be
/// installed.
/// </summary>
[Serializable]
public class ForceUpdateResponse
{
	public bool isNewVersion;
	public bool forceUpdate;
}
