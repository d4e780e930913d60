// Replacement for ZPlayerPrefs, the third-party script that keeps PlayerPrefs encrypted: each key and value
// is encrypted with AES, from a key made of the password and salt, and kept through PlayerPrefs.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs {
    static Aes mAes;
    static byte[] mIV;

    public static void Initialize(string password, string salt) {
        byte[] keyAndIV = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 10000, HashAlgorithmName.SHA256, 48);
        mAes = Aes.Create();
        mAes.Key = keyAndIV[..32];
        mIV = keyAndIV[32..];
    }

    public static int GetInt(string key, int defaultValue) {
        string value = PlayerPrefs.GetString(Encrypt(key), "");
        return value == "" ? defaultValue : int.Parse(Decrypt(value));
    }

    public static void SetInt(string key, int value) {
        PlayerPrefs.SetString(Encrypt(key), Encrypt(value.ToString()));
    }

    public static void Save() {
        PlayerPrefs.Save();
    }

    static string Encrypt(string text) {
        return Convert.ToBase64String(mAes.EncryptCbc(Encoding.UTF8.GetBytes(text), mIV));
    }

    static string Decrypt(string text) {
        return Encoding.UTF8.GetString(mAes.DecryptCbc(Convert.FromBase64String(text), mIV));
    }
}
