/*
 * Sends JSON HTTP requests through a Rest object that is created on first use and kept across
 * scenes, and returns the response text or an error string through callbacks. Each public verb
 * method adds its relative url to baseURL and starts WebRequestCoroutine on the shared instance.
 * ProcessResponse works with a blocking HttpWebRequest instead and queues its callbacks on
 * CallbackDispatcher, so they run in that component's Update. ToDicitionary and ToList split a
 * flat JSON object or array into strings by counting brackets, without parsing values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class Rest : MonoBehaviour
{
    static Rest instance;
    /// <summary>
    /// These fire only for requests with showLoading true: once before sending and once after the
    /// callback. PUT and DEL always pass showLoading as its default of true.
    /// </summary>
    public static Action OnBeginRequest;
    public static Action OnFinishRequest;

    public static Rest _Instance
    {
        get
        {
            if (instance == null)
            {
                // Kept across scene loads, so coroutines started on it keep running when a scene
                // changes.
                instance = new GameObject("Rest [Generated]", typeof(Rest)).GetComponent<Rest>();
                DontDestroyOnLoad(instance.gameObject);
            }

            return instance;
        }
    }

    [SerializeField]
    string baseURL = "https://users-api.example/api/users/";

    public enum Method { GET, POST, PUT, DELETE }

    public void POST(string url, string json, Action<object> onSuccess, Action<object> onFail, WebHeaderCollection headers = null, int timeout = 5, bool showLoading = true)
    {
        // The coroutine runs on the shared instance, but the url uses baseURL from the component
        // this method was called on.
        _Instance.StartCoroutine(WebRequestCoroutine(baseURL + url, Method.POST, json, onSuccess, onFail, headers, timeout, showLoading));
    }
    public void PUT(string url, Action<object> onSuccess, Action<object> onFail, WebHeaderCollection headers = null, int timeout = 5, string json = null)
    {
        _Instance.StartCoroutine(WebRequestCoroutine(baseURL + url, Method.PUT, json, onSuccess, onFail, headers, timeout));
    }
    public void DEL(string url, Action<object> onSuccess, Action<object> onFail, WebHeaderCollection headers = null, int timeout = 5, string json = null)
    {
        _Instance.StartCoroutine(WebRequestCoroutine(baseURL + url, Method.DELETE, json, onSuccess, onFail, headers, timeout));
    }
    public void GET(string url, Action<object> onSuccess = null, Action<object> onFail = null, WebHeaderCollection headers = null, int timeout = 5, string json = null, bool showLoading = true)
    {
        _Instance.StartCoroutine(WebRequestCoroutine(baseURL + url, Method.GET, json, onSuccess, onFail, headers, timeout, showLoading));
    }

    static IEnumerator WebRequestCoroutine(string url, Method method, string json, Action<object> onSuccess, Action<object> onFail, WebHeaderCollection headers = null, int timeout = 5, bool showLoading = true)
    {
        // The HTTP verb string is the enum name, so DELETE is sent even though the wrapper method
        // is named DEL.
        UnityWebRequest request = new UnityWebRequest(url, method.ToString());
        request.timeout = timeout;
        // Every request is sent as JSON; the header loop below skips any Content-Type the caller
        // supplies, so this value stays in place.
        request.SetRequestHeader("Content-Type", "application/json");

        if (showLoading)
        {
            OnBeginRequest?.Invoke();
        }

        if (headers != null)
        {
            foreach (string key in headers.AllKeys)
            {
                if (key != "Content-Type")
                {
                    request.SetRequestHeader(key, headers.Get(key));
                }
            }
        }

        if (json != null)
        {
            var jsonToSend = new UTF8Encoding().GetBytes(json);

            request.uploadHandler = new UploadHandlerRaw(jsonToSend);
        }

        // Without a download handler the response body is not stored, so one is added whenever a
        // callback might be called.
        if (onSuccess != null || onFail != null) request.downloadHandler = new DownloadHandlerBuffer();

        yield return request.SendWebRequest();

        // Only exactly 200 counts as success; any other code, including other 2xx codes such as
        // 201 or 204, goes to onFail.
        if (request.responseCode == 200)
        {
            onSuccess?.Invoke(request.downloadHandler.text);
        }
        else
        {
            // Failures pass request.error rather than the response body, unlike ProcessResponse,
            // which passes server bodies to onFail.
            onFail?.Invoke(request.error);
        }

        if (showLoading)
        {
            // Runs after the success or failure callback has returned.
            OnFinishRequest?.Invoke();
        }
    }

    static void ProcessResponse(CallbackDispatcher dispatcher, HttpWebRequest request, Action<object> onSuccess, Action<object> onFail, bool outputLog = false)
    {
        HttpWebResponse response = null;
        try
        {
            // GetResponse blocks until the server answers; every callback below is queued on the
            // dispatcher, which calls it from its Update.
            response = (HttpWebResponse)request.GetResponse();
        }
        catch (WebException exception)
        {
            // A WebException with no response means no HTTP answer arrived, as with a timeout or a
            // name lookup failure, so only the exception message is available.
            if (exception.Response == null)
            {
                var message = exception.Message;

                dispatcher.DispatchCall(() =>
                {
                    onFail?.Invoke(message);
                });

                return;
            }

            // HttpWebRequest throws for error status codes with the response attached; its body is
            // read and passed to onFail.
            using (var streamReader = new StreamReader(((HttpWebResponse)exception.Response).GetResponseStream()))
            {
                var result = streamReader.ReadToEnd();

                dispatcher.DispatchCall(() =>
                {
                    onFail?.Invoke(result);
                });
            }

            return;
        }

        using (var streamReader = new StreamReader(response.GetResponseStream()))
        {
            var result = streamReader.ReadToEnd();

            // A status of 400 or above that arrives without an exception still goes to onFail with
            // the body; anything lower goes to onSuccess.
            if ((int)response.StatusCode >= 400)
            {
                dispatcher.DispatchCall(() =>
                {
                    onFail?.Invoke(result);
                });

                if (outputLog) Debug.LogError($"Error!\n\n<color=#db5661ff><b><size=23>Status Code:</size></b>\n{(int)response.StatusCode} - {Enum.GetName(typeof(HttpStatusCode), response.StatusCode)}\n{response.StatusDescription}\n<b><size=23>Response:</size></b></color>\n{result}");
            }
            else
            {
                dispatcher.DispatchCall(() =>
                {
                    onSuccess?.Invoke(result);
                });

                if (outputLog) Debug.Log($"Success!\n\n<color=#34eb83><b><size=23>Status Code:</size></b>\n{(int)response.StatusCode} - {Enum.GetName(typeof(HttpStatusCode), response.StatusCode)}\n{response.StatusDescription}\n<b><size=23>Response:</size></b></color>\n{result}");
            }
        }

        response.Dispose();
    }

    /// <summary>
    /// Take an object the server returns through a JSON format and returns a dictionary obtained.
    /// </summary>
    /// <param name="response">JSON form response from server.</param>
    /// <returns></returns>
    public static Dictionary<string, string> ToDicitionary(string response)
    {
        var dic = new Dictionary<string, string>();

        string key = "";
        string value = "";

        int nestLevel = 0;

        response = response.Trim();
        // An empty or all-whitespace response makes response[0] throw. Stripping the outer braces
        // leaves the top-level members, and nestLevel then counts the braces and brackets inside
        // values.
        if (response[0] == '{') response = response.Substring(1);
        if (response[response.Length - 1] == '}') response = response.Substring(0, response.Length - 1);

        for (int i = 0; i < response.Length; i++)
        {
            switch (response[i])
            {
                case '{':
                    nestLevel++;
                    value += response[i];
                    break;
                case '[':
                    nestLevel++;
                    value += response[i];
                    break;
                // Quotes are dropped at the top level, so keys and string values come back
                // unquoted; quotes inside nested objects or arrays are kept.
                case '"':
                    if (nestLevel > 0) value += response[i];
                    break;
                case ':':
                    // Each colon at depth 0 closes the current key; colons inside nested values
                    // stay part of the value.
                    if (nestLevel == 0)
                    {
                        key = value.Trim();
                        value = "";
                    }
                    else
                    {
                        value += response[i];
                    }
                    break;
                case ',':
                    if (nestLevel == 0)
                    {
                        // Example: {"a":1,"b":{"c":2}} gives a → 1 and b → {"c":2}. A repeated key
                        // makes Dictionary.Add throw.
                        dic.Add(key, value.Trim());
                        key = "";
                        value = "";
                    }
                    else
                    {
                        value += response[i];
                    }
                    break;
                case ']':
                    nestLevel--;
                    value += response[i];
                    break;
                case '}':
                    nestLevel--;
                    value += response[i];
                    break;
                default:
                    value += response[i];
                    break;
            }
        }

        // The last member has no trailing comma, so it is added here; for {} the key stays empty
        // and the dictionary is returned empty.
        if (key != "") dic.Add(key, value.Trim());

        return dic;
    }
    /// <summary>
    /// Take an list the server returns through a JSON format and returns a list obtained.
    /// </summary>
    /// <param name="response">JSON form response from server.</param>
    /// <returns></returns>
    public static List<string> ToList(string response)
    {
        var list = new List<string>();

        string item = "";

        int nestLevel = 0;

        response = response.Trim();
        // Unlike ToDicitionary, this keeps the quotes: ["x",{"y":1},2] gives "x", {"y":1} and 2.
        if (response[0] == '[') response = response.Substring(1);
        if (response[response.Length - 1] == ']') response = response.Substring(0, response.Length - 1);

        for (int i = 0; i < response.Length; i++)
        {
            switch (response[i])
            {
                case '{':
                    nestLevel++;
                    item += response[i];
                    break;
                case '[':
                    nestLevel++;
                    item += response[i];
                    break;
                case ',':
                    if (nestLevel == 0)
                    {
                        list.Add(item.Trim());
                        item = "";
                    }
                    else
                    {
                        item += response[i];
                    }
                    break;
                case ']':
                    nestLevel--;
                    item += response[i];
                    break;
                case '}':
                    nestLevel--;
                    item += response[i];
                    break;
                default:
                    item += response[i];
                    break;
            }
        }

        // Adds the item that follows the last comma; an empty leftover, as from [], is skipped.
        if (item.Trim() != "") list.Add(item.Trim());

        return list;
    }
}
