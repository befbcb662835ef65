/*
 * Holds the session token and the player's personalization and pet data in one object that
 * outlives scene changes. Setting the token schedules a refresh request whose successful reply
 * sets the token again, so refreshes chain every 3000 seconds while they keep succeeding.
 */
using System.Net;
using Attributes;
using Newtonsoft.Json;
using Personalization;
using Personalization.Pet;
using UnityEngine;

public class LogConfiguration : MonoBehaviour
{
    public static LogConfiguration instance;

    [Title("Information")] [SerializeField] private string token;

    private Coroutine tokenCoroutine;

    [SerializeField] private Personalization.Personalization personalization;

    [SerializeField] private Personalization.Pet.Personalization pet;

    public string Ptoken
    {
        get => token;
        set
        {
            token = value;
            Invoke("RefreshToken", 3000f);
        }
    }

    public Personalization.Personalization Ppersonalization
    {
        get => personalization;
        set => personalization = value;
    }

    public Personalization.Pet.Personalization _Pet
    {
        get => pet;
        set => pet = value;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A newer instance wins: the previous object is destroyed and replaced, so the latest
            // created configuration holds the session.
            Destroy(instance.gameObject);
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void RefreshToken()
    {
        WebHeaderCollection headers = new();
        headers.Add("access-token:" + token);
        Rest._Instance.POST("refreshtoken", null,
            delegate(object obj)
            {
                // The reply's body field is itself a JSON string, so it is parsed a second time to
                // reach the new token.
                Ptoken = Rest.ToDicitionary(Rest.ToDicitionary((string)obj)["body"])["Token"];
            }, delegate(object obj)
            {
                Debug.Log("RefreshToken Error: " + (string)obj);
            }, headers, 5, false);
    }
}
