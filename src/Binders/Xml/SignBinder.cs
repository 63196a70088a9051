/*
 * Holds how a session's XML document is signed: with a named key container at a given level, or
 * with a key pair file protected by a password. Load reads the mode, defaulting to KeyContainer,
 * along with both sets of settings, and decrypts a stored password through the context. Save
 * writes only the settings of the chosen mode. Outside KeyContainer mode it stores the password
 * encrypted through the context, falling back to an empty value if encryption throws.
 */
using System;
using BelveNex.Plugins.Xml.Actions;

namespace BelveNex.Plugins.Xml.Binders.Xml
{
    public class SignBinder : SessionControlBinder
    {
        #region Parameter
        private SignVerifyMode _SignUsing;
        private string _KeyContainerName;
        private KeyContainerLevel _KeyContainerLevel;
        private string _KeyPairFile;
        /// <summary>
        /// Held in plain text in memory. It reaches p only through context.Encrypt.
        /// </summary>
        private string _Password;

        private const string PSignUsing = "SIGNUSING";
        private const string PKeyContainerName = "KEYCONTAINERNAME";
        private const string PKeyContainerLevel = "KEYCONTAINERLEVEL";
        private const string PKeyPairFile = "KEYPAIRFILE";
        /// <summary>
        /// Public, unlike the other keys in this class.
        /// </summary>
        public const string PPassword = "PASSWORD";
        #endregion

        #region Properties

        public SignVerifyMode SignUsing
        {
            get { return _SignUsing; }
            set { _SignUsing = value; RaisePropertyChanged("SignUsing"); }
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

        public string KeyPairFile
        {
            get { return _KeyPairFile; }
            set { _KeyPairFile = value; RaisePropertyChanged("KeyPairFile"); }
        }

        public string Password
        {
            get { return _Password; }
            // Unlike the other properties, setting Password raises no property change
            // notification.
            set { _Password = value; }
        }
        #endregion

        #region Override methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // A missing mode means KeyContainer and a missing level means User.
            SignUsing = p.GetEnum<SignVerifyMode>(PSignUsing, SignVerifyMode.KeyContainer);
            KeyContainerName = p.GetString(PKeyContainerName);
            KeyContainerLevel = p.GetEnum<KeyContainerLevel>(PKeyContainerLevel, KeyContainerLevel.User);
            KeyPairFile = p.GetString(PKeyPairFile);
            // With no context, or no stored key, Password keeps its current value because it
            // cannot be decrypted.
            if(p.Has(PPassword) && context != null)
            {
                Password = context.Decrypt(p.GetString(PPassword));
            }
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSignUsing, SignUsing, false);
            // Only the active mode's settings are written. The container name and level are
            // written in KeyContainer mode, and the key pair file in the other mode.
            if (SignUsing == SignVerifyMode.KeyContainer)
            {
                p.Set(PKeyContainerName, KeyContainerName, false);
                p.Set(PKeyContainerLevel, KeyContainerLevel);
            }
            else
            {
                p.Set(PKeyPairFile, KeyPairFile, false);
            }

            if (SignUsing != SignVerifyMode.KeyContainer)
            {
                // An empty password or a missing context writes nothing, so any password already
                // stored in p is left as it was.
                if (Password != string.Empty && context != null)
            {
                    try
                    {
                        var encryptedPassword = context.Encrypt(Password);
                        p.Set(PPassword, encryptedPassword);
                    }
                    catch (Exception)
                    {
                        // If encryption fails, an empty value is stored instead, so Save does not
                        // throw and the next Load decrypts an empty string.
                        p.Set(PPassword, "");
                    }
                }
            }
        }

        #endregion
    }
}
