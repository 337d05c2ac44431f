/*
 * Talks to a remote server through Unity's WWW and coroutines: first a login made of two round
 * trips, then save messages tagged with the user id it obtained. SendLoadRequest asks for the
 * user's salt, and WaitForSaltRequest then sends a SHA-256 based hash of salt and password.
 * WaitForHashCheckRequest stores the returned uid and hands the parsed answer, or null on any
 * failure, to GameController.ReceiveLoadFromServer. A single requestSent flag allows one request
 * in flight; saves made meanwhile are queued, and each completed write sends the next. Saves are
 * refused until a uid has been obtained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerRecorder: MonoBehaviour
{

	// CONSTANTS

	public const int HASH_COST = 0;

	/*
	 * Change this value to define the amount of hash repetitions executed as a security measure.
	 * One hashing is always performed. Each actual hashing repetition doubles the hashing time,
	 * but it also doubles the amount of attempts a password guessing algorithm must waste if
	 * it is not brute forcing for each separate user. If it is, then the added cost adds up,
	 * becoming 2^n times more expensive. (In this case, 2^0 = 1, which means a single hashing).
	 */


	// INSPECTOR ASSIGNED VARIABLES

	public string serverReadAddress;
	public string serverWriteAddress;


	// PRIVATE ATTRIBUTES

	private string serverUrlRead;
	/// <summary>
	/// True only when the inspector address is non-null and not blank after trimming; the write URL
	/// is checked the same way.
	/// </summary>
	private bool serverUrlReadValid;
	private string serverUrlWrite;
	private bool serverUrlWriteValid;
	/// <summary>
	/// Shared by every request type. It is set when a request goes out, cleared when its answer
	/// arrives, and checked before login requests and before a save is sent directly.
	/// </summary>
	private bool requestSent;
	private string userName;
	private string userPassword;
	private string userSalt;
	private int userId;
	/// <summary>
	/// Gates SendSaveRequest. Each new SendLoadRequest resets it, and it is set once an answer
	/// carries a uid.
	/// </summary>
	private bool userIdObtained;
	private GameController gameController; // used as requests' delegate

	/// <summary>
	/// Pending save messages in arrival order. It is null when empty, never a zero-length array.
	/// </summary>
	private JSONObject[] saveRequestQueue;
	
	
	// METHODS
	
	// vital
	void Awake()
	{
		serverUrlRead = serverReadAddress;
		if (serverUrlRead != null)
		{
			serverUrlRead = serverUrlRead.Trim();
			if (!string.IsNullOrEmpty(serverUrlRead))
			{
				serverUrlReadValid = true;
			}
			else
			{
				serverUrlReadValid = false;
			}
		}
		else
		{
			serverUrlReadValid = false;
		}

		serverUrlWrite = serverWriteAddress;
		if (serverUrlWrite != null)
		{
			serverUrlWrite = serverUrlWrite.Trim();
			if (!string.IsNullOrEmpty(serverUrlWrite))
			{
				serverUrlWriteValid = true;
			}
			else
			{
				serverUrlWriteValid = false;
			}
		}
		else
		{
			serverUrlWriteValid = false;
		}
		
		requestSent = false;
		userName = null;
		userPassword = null;
		userSalt = null;
		userId = -1;
		userIdObtained = false;
		gameController = null;
		saveRequestQueue = null;
	}
	
	// public general use
	
	public bool SendSaveRequest(JSONObject jsonContent)
	{
		JSONObject[] newSaveRequestQueue = null;
		int newLength = 0;
		WWWForm form = null;
		WWW www = null;
		
		// Returns true only when the message went out now; a queued message and a refused one both
		// return false.
		if (jsonContent != null && serverUrlWriteValid && userIdObtained)
		{
			if (requestSent)
			{
				if (saveRequestQueue == null)
				{
					saveRequestQueue = new JSONObject[1];
					saveRequestQueue[0] = jsonContent;
				}
				else
				{
					// The queue grows by copying into an array one element longer, so the newest
					// message goes last.
					newLength = saveRequestQueue.Length + 1;
					newSaveRequestQueue = new JSONObject[newLength];
					for (int i = 0; i < saveRequestQueue.Length; i++)
					{
						newSaveRequestQueue[i] = saveRequestQueue[i];
					}
					newSaveRequestQueue[newLength - 1] = jsonContent;
					saveRequestQueue = newSaveRequestQueue;
				}
			}
			else
			{
				// The uid field is added to the caller's own object before it is serialised into
				// the form.
				jsonContent.AddField("uid", userId);
				
				form = new WWWForm();
				form.AddField("msg", jsonContent.ToString());
				
				Debug.Log("Debug : ServerRecorder : save message being sent = " + jsonContent.ToString() + ".");
				
				www = new WWW(serverUrlWrite, form);
				requestSent = true;
				StartCoroutine(WaitForWriteRequest(www));
				return true;
			}
		}
		return false;
	}
	
	private IEnumerator WaitForWriteRequest(WWW www)
	{
		JSONObject jsonContent = null;
		JSONObject[] newSaveRequestQueue = null;
		int newLength = 0;
		
		yield return www;
		
		if (requestSent && www != null)
		{
			// Cleared before the queue is drained, so the SendSaveRequest call below sends at once
			// instead of queueing again.
			requestSent = false;
			
			if (www.error == null)
			{
				Debug.Log("Debug : ServerRecorder : write request answer came with no errors.");
				if (www.text != null)
				{
					Debug.Log("Debug : ServerRecorder : write request answer message received = " + www.text);
				}
				else
				{
					Debug.Log("Debug : ServerRecorder : write request answer came with no message.");
				}
			}
			else
			{
				Debug.Log("Debug : ServerRecorder : write request answer came with an error.");
			}

			if (saveRequestQueue != null)
			{
				jsonContent = saveRequestQueue[0];
				// The head is removed only if it was sent. Example: a queue of three sends the
				// first message and keeps the other two, and a queue of one becomes null.
				if (SendSaveRequest(jsonContent))
				{
					newLength = saveRequestQueue.Length - 1;
					if (newLength <= 0)
					{
						saveRequestQueue = null;
					}
					else
					{
						newSaveRequestQueue = new JSONObject[newLength];
						for (int i = 0; i < newLength; i++)
						{
							newSaveRequestQueue[i] = saveRequestQueue[i + 1];
						}
						saveRequestQueue = newSaveRequestQueue;
					}
				}
			}
		}
	}
	
	public void SendLoadRequest(string newUserName, string newUserPassword, GameController requestDelegate)
	{
		WWWForm form = null;
		WWW www = null;
		
		// A new login is ignored while any request is pending. Otherwise it discards the previous
		// uid and salt, so saves are refused until this login completes.
		if (serverUrlReadValid && !requestSent)
		{
			Debug.Log("Debug : ServerRecords : sending salt request.");
			userName = newUserName;
			userPassword = newUserPassword;
			userSalt = null;
			userId = -1;
			userIdObtained = false;
			
			form = new WWWForm();
			form.AddField("rus", 1);
			form.AddField("un", userName);
			
			www = new WWW(serverUrlRead, form);
			requestSent = true;
			gameController = requestDelegate;
			StartCoroutine(WaitForSaltRequest(www));
		}
	}
	
	private IEnumerator WaitForSaltRequest(WWW www)
	{
		JSONObject jsonObject = null;
		JSONObject jsonString = null;
		int saltKeyIndex = -1;
		
		yield return www;
		
		if (requestSent && www != null)
		{
			requestSent = false;
			
			if (www.error == null)
			{
				Debug.Log("Debug : ServerRecorder : salt request answer came with no errors.");
				if (www.text != null)
				{
					Debug.Log("Debug : ServerRecorder : salt request answer message received = " + www.text);
					
					// Only the value under the salt key is read. A missing key, an empty answer or
					// a transport error each report null to the delegate.
					jsonObject = new JSONObject(www.text, -2, false, false);
					saltKeyIndex = GetKeyIndex(jsonObject, "us");
					if (saltKeyIndex > -1)
					{
						jsonString = jsonObject.list[saltKeyIndex];
						userSalt = jsonString.str;
						Debug.Log("Debug : ServerRecorder : obtained salt = " + userSalt);
						// Runs after requestSent was cleared above, which SendPasswordHash
						// requires.
						SendPasswordHash();
					}
					else
					{
						Debug.Log("Debug : ServerRecorder : salt request answer message came with no salt.");
						if (gameController != null)
						{
							gameController.ReceiveLoadFromServer(null);
						}
					}
				}
				else
				{
					Debug.Log("Debug : ServerRecorder : salt request answer came with no message.");
					if (gameController != null)
					{
						gameController.ReceiveLoadFromServer(null);
					}
				}
			}
			else
			{
				Debug.Log("Debug : ServerRecorder : salt request answer came with an error.");
				if (gameController != null)
				{
					gameController.ReceiveLoadFromServer(null);
				}
			}
		}
	}
	
	private void SendPasswordHash()
	{
		WWWForm form = null;
		WWW www = null;

		string saltedPassword = null;

		
		if (serverUrlReadValid && !requestSent && userSalt != null)
		{
			
			// The form carries this hash rather than the password itself, under the field names
			// the server reads.
			saltedPassword = GeneratePasswordHash();
			
			Debug.Log("Debug : ServerRecorder : sending login request.");
			
			form = new WWWForm();
			form.AddField("rl", 1);
			form.AddField("un", userName);
			form.AddField("uph", saltedPassword);
			
			www = new WWW(serverUrlRead, form);
			requestSent = true;
			StartCoroutine(WaitForHashCheckRequest(www));
		}
	}
	
	private IEnumerator WaitForHashCheckRequest(WWW www)
	{
		JSONObject jsonObject = null;
		JSONObject jsonUid = null;
		int keyIndex = -1;
		string uidString = null;
		
		yield return www;
		
		if (requestSent && www != null)
		{
			requestSent = false;
			
			if (www.error == null)
			{
				Debug.Log("Debug : ServerRecorder : hash validation answer came with no errors.");
				if (www.text != null)
				{
					Debug.Log("Debug : ServerRecorder : hash validation answer message received = " + www.text);
					
					jsonObject = new JSONObject(www.text, -2, false, false);
					keyIndex = GetKeyIndex(jsonObject, "uid");
					if (keyIndex > -1)
					{
						jsonUid = jsonObject.list[keyIndex];
						uidString = jsonUid.str;
						int.TryParse(uidString, out userId);
						// Saves become possible from here on, and the delegate receives the whole
						// parsed answer.
						userIdObtained = true;
						Debug.Log("Debug : ServerRecorder : obtained uid = " + userId + ".");
						if (gameController != null)
						{
							gameController.ReceiveLoadFromServer(jsonObject);
						}
					}
					else
					{
						Debug.Log("Debug : ServerRecorder : hash validation answer message came with no uid.");
						if (gameController != null)
						{
							gameController.ReceiveLoadFromServer(null);
						}
					}
				}
				else
				{
					Debug.Log("Debug : ServerRecorder : hash validation answer came with no message.");
					if (gameController != null)
					{
						gameController.ReceiveLoadFromServer(null);
					}
				}
			}
			else
			{
				Debug.Log("Debug : ServerRecorder : hash validation answer came with error.");
				if (gameController != null)
				{
					gameController.ReceiveLoadFromServer(null);
				}
			}
		}
	}
	
	public void SendEraseProgressRequest()
	{
		JSONObject jsonObject = null;

		// Goes through the save path, so it needs a uid and waits in the queue behind other saves.
		jsonObject = new JSONObject(JSONObject.Type.OBJECT);
		jsonObject.AddField("rm", 1);
		
		SendSaveRequest(jsonObject);
	}
	
	public bool RequestSent()
	{
		return requestSent;
	}

	public static int GetKeyIndex(JSONObject jsonObject, string keyName)
	{
		// Searches the key list in order for the first exact match. It returns -1 when the object,
		// its keys or the name is null, or when the key is missing.
		int index = -1;
		if (jsonObject != null && keyName != null && jsonObject.keys != null)
		{
			for (int i = 0; i < jsonObject.keys.Count; i++)
			{
				if (jsonObject.keys[i] == keyName)
				{
					index = i;
					break;
				}
			}
		}
		return index;
	}
	
	/// <summary>
	/// Depends on userSalt and userPassword from the current login; the salt comes first in the
	/// concatenation.
	/// </summary>
	public string GeneratePasswordHash()
	{
		string workingHash = null;
		string hashedPassword = null;
		int cycles = 1;

		workingHash = userSalt + userPassword;
		Debug.Log("Debug : ServerRecorder : salted password ready.");
		
		// cycles is 2 to the power HASH_COST, so 0 gives one SHA-256 pass and 3 gives eight, each
		// pass hashing the previous result.
		for (int i = 0; i < HASH_COST; i++)
		{
			cycles *= 2;
		}

		hashedPassword = workingHash;
		for (int i = 0; i < cycles; i++)
		{
			hashedPassword = Hasher.GetSha256(hashedPassword);
		}

		return hashedPassword;
	}
}
