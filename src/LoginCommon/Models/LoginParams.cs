/*
 * Holds saved connection details and wraps Windows data protection for passwords. The extension
 * pair turns a password into a Base64 DPAPI blob and back, and both calls need the same entropy
 * and scope. LoginParams identifies a connection by URI and user name, compared ignoring case in
 * the current culture, and offers static checks for an absolute https URI and a parseable e-mail
 * address; ProjectSetting pairs one connection with a chosen project and view.
 */
using System;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using Assemble.Desktop.Common;

namespace Assemble.Desktop.Login.Models
{
    public static class DataProtectionExtensions
    {
        /// <summary>
        /// Encrypts Password Encrypted password can only be decrypted on the same computer and user that it was encrypted by.
        /// </summary>
        /// <param name="password">string Value to encrypt in the form of a string.</param>
        /// <returns>NOTE: Encrypted Password is in a Base64 string) </returns>
        public static string Protect(this string password, string optionalEntropy = null, System.Security.Cryptography.DataProtectionScope scope = System.Security.Cryptography.DataProtectionScope.CurrentUser)
        {
            if (password == null)
            {
                throw new ArgumentNullException("Password");
            }

            // Null or empty entropy is passed as null, so "" and no entropy produce
            // interchangeable blobs.
            byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password), entropyBytes = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);
            byte[] encryptedRawBytes = System.Security.Cryptography.ProtectedData.Protect(passwordBytes, entropyBytes, scope);
            return Convert.ToBase64String(encryptedRawBytes);
        }

        public static string Unprotect(this string encryptedPassword, string optionalEntropy = null, System.Security.Cryptography.DataProtectionScope scope = System.Security.Cryptography.DataProtectionScope.CurrentUser)
        {
            if (encryptedPassword == null)
            {
                throw new ArgumentNullException("Encrypted Password");
            }
            // Text that is not valid Base64 throws FormatException here, outside the try, so only
            // decryption failures are rewrapped below.
            byte[] data = System.Convert.FromBase64String(encryptedPassword),
                   entropy = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

            try
            {
                byte[] decrypted = System.Security.Cryptography.ProtectedData.Unprotect(data, entropy, scope);
                return Encoding.UTF8.GetString(decrypted);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                // Decryption fails when the entropy or scope differ or, under CurrentUser, when
                // another account encrypted the blob, so the message sends the user to set the
                // connection up again.
                throw new AssembleLoginException("Unable to decrypt Assemble Connection password. Please reconfigure connection.", e);
            }
        }
    }

    public class LoginParams
    {
        public string URI
        {
            get; set;
        }
        public string UserName
        {
            get; set;
        }

        public LoginParams(string uri, string userName)
        {
            URI = uri;
            UserName = userName;
        }

        static private Regex _passwordRegex = new Regex(@"^(?=.*[a-z])(?=.*\d)(?=.*[!@#$%\^&*\-]).{8,50}$");

        internal void SetPassword(System.Security.SecureString password)
        {
            // get a pointer to store the password
            IntPtr pointer = IntPtr.Zero;

            // get a pointer to the SecureString
            pointer = System.Runtime.InteropServices.Marshal.SecureStringToCoTaskMemUnicode(password);

            // check that the pointer is valid
            if (pointer != IntPtr.Zero)
            {
                // Zero free the pointer to the secure string password and throw away your copy of it
                System.Runtime.InteropServices.Marshal.ZeroFreeCoTaskMemUnicode(pointer);
            }
        }
        internal System.Security.SecureString GetPassword()
        {
            return new System.Security.SecureString();
        }
        /// <summary>
        /// The parameterless constructor lets JavaScriptSerializer build instances when
        /// LoginParamsCache reads its file.
        /// </summary>
        public LoginParams()
        {
        }

        /// <summary>
        /// Same comparison as Equals, but this instance's URI and UserName must be non-null, while
        /// Equals treats nulls as values.
        /// </summary>
        internal bool IsSimilar(LoginParams loginParams)
        {
            return loginParams != null && URI.Equals(loginParams.URI, StringComparison.CurrentCultureIgnoreCase) && UserName.Equals(loginParams.UserName, StringComparison.CurrentCultureIgnoreCase);
        }
        internal bool IsValid() => true;
        private bool ValidatePassword()
        {
            return true;
        }
        private bool ValidateUserName() => ValidateUserName(UserName);
        private bool ValidateURI() => ValidateURI(URI);
        internal string GetUnprotectedPassword() => string.Empty;

        /// <summary>
        /// The exact runtime type must match, so a derived instance never equals a base one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            var p = obj as LoginParams;

            // Case-insensitive comparison, as in GetHashCode.
            return String.Equals(URI, p.URI, StringComparison.CurrentCultureIgnoreCase) && String.Equals(UserName, p.UserName, StringComparison.CurrentCultureIgnoreCase);
        }

        internal static bool ValidateURI(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                return false;
            }

            if (!Uri.TryCreate(uri, UriKind.Absolute, out Uri u))
            {
                return false;
            }

            return u.Scheme == Uri.UriSchemeHttps;
        }
        /// <summary>
        /// Any text MailAddress accepts passes, including display-name forms; null or malformed
        /// input throws inside and yields false.
        /// </summary>
        internal static bool ValidateUserName(string text) 
        {
            try
            {
                var mail = new MailAddress(text);
                return true;
            }
            catch (Exception) 
            { 
            }
            return false; 
        }
        internal static bool ValidatePassword(string text) => true;

        public override int GetHashCode()
        {
            // XOR of both case-insensitive hashes; a null part contributes 0.
            return (URI == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(URI)) ^ (UserName == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(UserName)); 
        }
    }
    /// <summary>
    /// Remembers a project and view chosen for one connection; the parameterless constructor and
    /// settable properties let serializers fill it.
    /// </summary>
    public class ProjectSetting
    {
        public LoginParams LoginParams
        {
            get; set;
        }
        public int ProjectID
        {
            get; set;
        }
        public string ProjectName
        {
            get; set;
        }

        public int ViewID
        {
            get; set;
        }
        public string ViewName
        {
            get; set;
        }

        public ProjectSetting() { }

        public ProjectSetting(LoginParams loginParams, int projectID, string projectName, int viewID, string viewName)
        {
            LoginParams = loginParams;
            ProjectID = projectID;
            ProjectName = projectName;
            ViewID = viewID;
            ViewName = viewName;
        }

        public override string ToString()
        {
            // A missing connection prints "Err" in place of the URI, giving e.g.
            // "Err->Project->View".
            return (LoginParams?.URI??"Err") + "->" + ProjectName + "->" +  ViewName;
        }

        /// <summary>
        /// Matches by ids and connection only, ignoring names; this instance must have LoginParams
        /// set.
        /// </summary>
        internal bool IsSimilar(ProjectSetting projectSetting)
        {
            if (projectSetting == null)
            {
                return false;
            }

            return ProjectID == projectSetting.ProjectID && ViewID == projectSetting.ViewID && LoginParams.IsSimilar(projectSetting.LoginParams);
        }

        /// <summary>
        /// A blank project name fails, a blank view name fails only when checkView is true, and
        /// missing LoginParams fails.
        /// </summary>
        public bool IsValid(bool checkView = false)
        {
            if (string.IsNullOrWhiteSpace(ProjectName))
            {
                return false;
            }
            if(checkView && string.IsNullOrWhiteSpace(ViewName))
            {
                return false;
            }
            return LoginParams?.IsValid()??false;
        }
    }
}

namespace Assemble.Desktop.Login
{
    /// <summary>
    /// Raised for login failures, such as a stored password that cannot be decrypted.
    /// </summary>
    [System.Serializable()]
    internal class AssembleLoginException : Exception
    {
        public AssembleLoginException(string message) : base(message)
        {
        }

        public AssembleLoginException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace Assemble.Desktop.Common
{
    /// <summary>
    /// General desktop failure, raised for malformed ids and empty update sets.
    /// </summary>
    [System.Serializable()]
    internal class AssembleDesktopException : Exception
    {
        public AssembleDesktopException(string message) : base(message)
        {
        }

        public AssembleDesktopException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
