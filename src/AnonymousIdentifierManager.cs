/*
 * Keeps one device identifier in PlayerPrefs, loading it lazily on first read and creating a
 * random one when none is stored. A second PlayerPrefs flag records whether the current value was
 * generated locally: local generation sets it to "true", and every assignment through the private
 * setter sets it to "false". Social login swaps in the incoming identifier and refreshes the
 * network session, logout generates a fresh provisional identifier, and the server can overwrite
 * the value after a clash. The static field caches the value, so PlayerPrefs is read at most once
 * per run unless a new value is written.
 */
using Network;
using System;
using System.Security.Cryptography;
using UnityEngine;

public class AnonymousIdentifierManager
{
    public static string AnonymousIdentifier
    {
        get
        {
            // Null means the value has not been loaded this run; an empty stored string is also
            // treated as absent and leads to generation.
            if (AnonymousIdentifierManager._anonymousIdentifier == null)
            {
                AnonymousIdentifierManager._anonymousIdentifier = PlayerPrefs.GetString("AnonymousIdentifier", string.Empty);
                if (string.IsNullOrEmpty(AnonymousIdentifierManager._anonymousIdentifier))
                {
                    AnonymousIdentifierManager.GenerateNewAnonymousIdentifier();
                }
            }
            return AnonymousIdentifierManager._anonymousIdentifier;
        }
        private set
        {
            AnonymousIdentifierManager._anonymousIdentifier = value;
            PlayerPrefs.SetString("AnonymousIdentifier", AnonymousIdentifierManager._anonymousIdentifier);
            PlayerPrefs.SetString("AnonymousIdentifierIsProvisional", "false");
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Fills 30 cryptographically random bytes and stores them as Base64, which gives 40 characters
    /// with no padding for 30 bytes. It writes the field directly rather than through the setter,
    /// so the provisional flag is saved as "true".
    /// </summary>
    private static void GenerateNewAnonymousIdentifier()
    {
        byte[] array = new byte[30];
        using (RNGCryptoServiceProvider rngcryptoServiceProvider = new RNGCryptoServiceProvider())
        {
            rngcryptoServiceProvider.GetBytes(array);
        }
        AnonymousIdentifierManager._anonymousIdentifier = Convert.ToBase64String(array);
        PlayerPrefs.SetString("AnonymousIdentifier", AnonymousIdentifierManager._anonymousIdentifier);
        PlayerPrefs.SetString("AnonymousIdentifierIsProvisional", "true");
        PlayerPrefs.Save();
    }

    public static void OnSocialNetworkLogin(string Identifier, Action newIdentifierProcessComplete)
    {
        // Reading AnonymousIdentifier here can itself generate and save a provisional identifier
        // before the comparison is made.
        if (Identifier != AnonymousIdentifierManager.AnonymousIdentifier)
        {
            AnonymousIdentifierManager.AnonymousIdentifier = Identifier;
            // The completion callback runs only when the session refresh reports back; the request
            // argument is ignored.
            NetworkInitialiser.RefreshSession(SingletonMonoBehaviour<GameController>.Instance.SelnoRelter, delegate(EvneDor.SelnoRelRequest req)
            {
                if (newIdentifierProcessComplete != null)
                {
                    newIdentifierProcessComplete();
                }
            });
        }
        else
        {
            Debug.Log("[AnonymousIdentifier] Incoming Identifier (from Social Login) is already in place, no session refresh required!");
            if (newIdentifierProcessComplete != null)
            {
                newIdentifierProcessComplete();
            }
        }
    }

    public static void OnSocialNetworkLogout()
    {
        AnonymousIdentifierManager.GenerateNewAnonymousIdentifier();
        NetworkInitialiser.RefreshSession(SingletonMonoBehaviour<GameController>.Instance.SelnoRelter, delegate(EvneDor.SelnoRelRequest req)
        {
        });
    }

    public static bool AnonymousIdentifierIsProvisional
    {
        get
        {
            return PlayerPrefs.GetString("AnonymousIdentifierIsProvisional", "false") == "true";
        }
    }

    public static void OnNewIdentifierProvidedByServer(string Identifier)
    {
        Debug.Log("[AnonymousIdentifier] New Identifier has been provided by server, clash must have been detected.");
        AnonymousIdentifierManager.AnonymousIdentifier = Identifier;
    }

    internal static void ConfirmProvisionalIdentifier()
    {
        // Self-assignment goes through the private setter, which saves the same value again and
        // sets the provisional flag to "false".
        AnonymousIdentifierManager.AnonymousIdentifier = AnonymousIdentifierManager.AnonymousIdentifier;
    }

    private static string _anonymousIdentifier;
}
