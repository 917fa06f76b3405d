/*
 * String extensions over Windows DPAPI (ProtectedData). Protect encodes the text as UTF-8,
 * encrypts it and returns Base64, and Unprotect reverses each step. Both sides must use the same
 * entropy and scope. With the default CurrentUser scope, only the same Windows user can decrypt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace pelriNex
{
  public static class DataProtectionExtensions
  {
    /// <summary>
    /// Encrypt a string using DPAPI
    /// </summary>
    /// <param name="password">string</param>
    /// <param name="optionalEntropy">string</param>
    /// <param name="scope">DataProtectionScope</param>
    /// <returns>string</returns>
    public static string Protect(this string password, string optionalEntropy = null, DataProtectionScope scope = DataProtectionScope.CurrentUser)
    {
      if (password == null)
      {
        throw new ArgumentNullException("Password");
      }

      var passwordBytes = Encoding.UTF8.GetBytes(password);
      // Null and empty entropy both become null, so either can be passed interchangeably on both
      // sides.
      var entropyBytes  = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

      return Convert.ToBase64String(ProtectedData.Protect(passwordBytes, entropyBytes, scope));
    }

    /// <summary>
    /// Decrypt a base64 string using DPAPI
    /// </summary>
    /// <param name="encryptedPassword">string</param>
    /// <param name="optionalEntropy">string</param>
    /// <param name="scope">DataProtectionScope</param>
    /// <returns>string</returns>
    public static string Unprotect(this string encryptedPassword, string optionalEntropy = null, DataProtectionScope scope = DataProtectionScope.CurrentUser)
    {
      if (encryptedPassword == null)
      {
        throw new ArgumentNullException("Encrypted Password");
      }

      // Text that is not valid Base64 throws FormatException here, outside the try, so it is not
      // rewrapped.
      var encryptedBytes = Convert.FromBase64String(encryptedPassword);
      var entropyBytes   = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

      try
      {
        var decryptedBytes = ProtectedData.Unprotect(encryptedBytes, entropyBytes, scope);
        return Encoding.UTF8.GetString(decryptedBytes);
      }
      catch(CryptographicException x)
      {
        // Keeps the CryptographicException as the inner exception under a user-facing message.
        throw new Exception("Unable to decrypt Assemble Connection password. Please reconfigure connection.", x);
      }
    }
  }
}
