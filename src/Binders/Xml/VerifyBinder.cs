/*
 * Holds how a signed XML document in a session is verified: with a named key container at a given
 * level, or with a public key file and password. Load reads the mode, defaulting to KeyContainer,
 * and all settings, decrypting a stored password through the context. Save writes only the chosen
 * mode's settings. In file mode it encrypts the password through the context and stores an empty
 * value if encryption throws. Code performing verification reads the container name or key file
 * through the R-prefixed getters, which throw when the needed value is blank.
 */
using System;
using BelveNex.Plugins.Xml.Actions;

namespace BelveNex.Plugins.Xml.Binders.Xml
{
    public class VerifyBinder : SessionControlBinder
    {
        #region Parameters
        private SignVerifyMode _VerifyUsing;
        private string _KeyContainerName;
        private KeyContainerLevel _KeyContainerLevel;
        private string _PubKeyFile;
        /// <summary>
        /// Kept in plain text in memory and written to p only after context.Encrypt.
        /// </summary>
        private string _Password;

        private const string PVerifyUsing = "VERIFYUSING";
        private const string PKeyContainerName = "KEYCONTAINERNAME";
        private const string PKeyContainerLevel = "KEYCONTAINERLEVEL";
        private const string PPubKeyFile = "PUBKEYFILE";
        private const string PPassword = "PASSWORD";

        #endregion

        #region Properties
        public SignVerifyMode VerifyUsing
        {
            get { return _VerifyUsing; }
            set { _VerifyUsing = value; RaisePropertyChanged("VerifyUsing"); }
        }
        public string KeyContainerName
        {
            get { return _KeyContainerName; }
            set { _KeyContainerName = value; RaisePropertyChanged("KeyContainerName"); }
        }
        public KeyContainerLevel KeyContainerLevel
        {
            get { return _KeyContainerLevel; }
            set { _KeyContainerLevel = value; RaisePropertyChanged("KeyContainerLevel"); }
        }
        public string PubKeyFile
        {
            get { return _PubKeyFile; }
            set { _PubKeyFile = value; RaisePropertyChanged("PubKeyFile"); }
        }
        public string Password
        {
            get { return _Password; }
            // Setting Password raises no property change notification, unlike the other
            // properties.
            set { _Password = value; }
        }
        #endregion
        public VerifyBinder()
            : base()
        {
        }
        #region Required properties
        public string RKeyContainerName
        {
            get
            {
                // Null, empty and whitespace-only names fail, and the exception names the
                // KEYCONTAINERNAME key.
                if (string.IsNullOrWhiteSpace(KeyContainerName)) throw new MissingRequiredParameterException(PKeyContainerName);
                return KeyContainerName;
            }
        }
        public string RPublicKeyFile
        {
            get
            {
                // Same rule for the public key file, reported under PUBKEYFILE.
                if (string.IsNullOrWhiteSpace(PubKeyFile)) throw new MissingRequiredParameterException(PPubKeyFile);
                return PubKeyFile;
            }

        }
        #endregion

        #region Override methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // A missing mode means KeyContainer and a missing level means User.
            VerifyUsing = p.GetEnum<SignVerifyMode>(PVerifyUsing, SignVerifyMode.KeyContainer);
            KeyContainerName = p.GetString(PKeyContainerName);
            KeyContainerLevel = p.GetEnum<KeyContainerLevel>(PKeyContainerLevel, KeyContainerLevel.User);
            PubKeyFile = p.GetString(PPubKeyFile);
            // Without a context or a stored key, Password is not changed, since there is nothing
            // to decrypt.
            if(p.Has(PPassword) && context != null)
            {
                Password = context.Decrypt(p.GetString(PPassword));
            }
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PVerifyUsing, VerifyUsing, false);
            // In KeyContainer mode neither the key file nor a password is written, so a password
            // already in p stays untouched.
            if (VerifyUsing == SignVerifyMode.KeyContainer)
            {
                p.Set(PKeyContainerName, KeyContainerName, false);
                p.Set(PKeyContainerLevel, KeyContainerLevel);
            }
            else
            {
                p.Set(PPubKeyFile, PubKeyFile, false);
                // An empty password or a missing context skips the PASSWORD key entirely.
                if(Password != string.Empty && context != null)
                {
                    try
                    {
                        var encryptedPassword = context.Encrypt(Password);
                        p.Set(PPassword, encryptedPassword);
                    }
                    catch(Exception)
                    {
                        // If encryption throws, an empty value is stored so Save still completes,
                        // and the next Load decrypts an empty string.
                        p.Set(PPassword, "");
                    }
                }
            }
        }
        #endregion
    }
}
