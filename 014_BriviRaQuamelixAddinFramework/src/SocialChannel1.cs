using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework.Classes;
using BriviRa.Quamelix.AddinFramework.Properties;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// The base form for social plugins.
    /// </summary>
    public class SocialChannel1 : ChannelPropsForm1, ISocialChannel
    {
        protected SocialLoginServiceInfo socialLoginInfo;

        private bool isSocialInfoChecked;

        protected SocialInfo socialInfo;

        /// <summary>
        /// Represents a default constructor
        /// </summary>
        internal SocialChannel1()
        {
        }

        /// <summary>
        /// Constructs the Social Channel.
        /// </summary>
        /// <param name="args">Arguments needed by the Social Channel.</param>
        public SocialChannel1(ChannelPropsArgs args)
            : base(args)
        {
        }

        /// <summary>Describes the service, i.e. what does it do.</summary>
        [Browsable(false)]
        public virtual string ServiceName { get { return _serviceName; } }

        /// <summary>May be used for internal purposes.</summary>
        [Browsable(false)]
        public override Guid ServiceId { get { return _serviceId; } }

        /// <summary>
        /// Nothing in this class assigns it, so ServiceId stays Guid.Empty unless a derived class
        /// overrides this.
        /// </summary>
        public virtual Guid _serviceId { get; private set; }

        [Browsable(false)]
        public override ServicePropertiesList ServiceProfiles
        {
            get
            {
                // The parameterless ReloadProperties gets the first chance to fill the field. If
                // it leaves null, a list with one blank profile and Id set to ServiceId is
                // created, so this getter never returns null.
                if (_serviceProfiles == null)
                    ReloadProperties();
                if (_serviceProfiles == null)
                {
                    _serviceProfiles = new ServicePropertiesList() { Id = ServiceId.ToString() };
                    _serviceProfiles.Add(new ServiceProperties());
                }
                return _serviceProfiles;
            }
        }

        /// <summary>
        /// The description of the channel.
        /// </summary>
        [Category("Channel Properties")]
        public virtual string Description { get; set; }

        /// <summary>
        /// Saves the channel from the dialog when it holds unsaved changes.
        /// </summary>
        /// <returns>Always returns true</returns>
        public virtual bool UpdateChannel()
        {
            if (_changed) Save();
            return true;
        }

        /// <summary>
        /// Creates the generic social configuration form. You may inherit SocialConfigForm or create your own GUI to display here.
        /// </summary>
        /// <returns>A Control</returns>
        public virtual Control CreateSocialConfigurationGUI()
        {
            return null;
        }

        /// <summary>
        /// Creates the generic social configuration form. You may inherit SocialConfigForm or create your own GUI to display here.
        /// </summary>
        /// <returns>A Control</returns>
        public virtual Control CreateSocialConfigurationGUI(Channel channel)
        {
            return CreateSocialConfigurationGUI();
        }

        /// <summary>
        /// Creates the generic social configuration form. You may inherit SocialConfigForm or create your own GUI to display here.
        /// </summary>
        /// <returns>A Control</returns>
        public virtual Control CreateSocialConfigurationGUI(Channel channel, bool skipIntro, string userName)
        {
            // Each overload falls through to the one with fewer parameters, so overriding the
            // parameterless one serves all three. skipIntro and userName are ignored unless an
            // override uses them.
            return CreateSocialConfigurationGUI(channel);
        }

        /// <summary>
        /// Transfers the oauth2flow component to Social Plugin, so it doesnt need to bother passing it around.
        /// </summary>
        public Action<Channel> OnAuthorized { get; set; }

        /// <summary>
        /// Gets the Update Channel (aka Go Live) button's text
        /// </summary>
        public virtual string AnnounceText
        {
            get
            {
                return GetLocalizedText("btnUpdateChannel", "Update Channel");
            }
        }

        public void OnActivate(IAddinHost addinHost)
        {
        }

        /// <summary>
        /// Loads the channel and assigns its content to ServiceProfiles property.
        /// </summary>
        protected virtual void ReloadProperties(string serviceId)
        {
            if (Host != null)
            {
                // Replaces any profiles already loaded with what the host stored for serviceId.
                // The base reload runs only if the field is still null afterwards, as with no Host
                // and nothing loaded before.
                _serviceProfiles = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(serviceId));
                _serviceProfiles.Id = serviceId;
            }
            if (_serviceProfiles == null)
                base.ReloadProperties();
        }

        /// <summary>
        /// The bitmap image to display in the top-most menu.
        /// </summary>
        /// <remarks>Default: BriviRa.Quamelix.AddinFramework.Properties.Resources.broadcaster_signed_in.ToBitmap()</remarks>
        public virtual Bitmap GetSocialButtonImage32x32() { return Resources.broadcaster_signed_in.ToBitmap(); }
        
        /// <summary>
        /// The ChannelLink of the channel. This acts as the browser endpoint for the share service.
        /// </summary>
        [Category("Channel Properties")]
        public override string ChannelLink
        {
            // Forwards both accessors unchanged; the override adds only the Category attribute.
            get
            {
                return base.ChannelLink;
            }

            set
            {
                base.ChannelLink = value;
            }
        }

        protected virtual bool IsShowingChannelIntro { get { return false; } }

        /// <summary>
        /// Refers to the recent service_name=servicename link referenced by user to add this service.
        /// </summary>
        public SocialLoginServiceInfo SocialLoginInfo
        {
            get
            {
                // Host must be set here. The parsed value is cached only once it is non-null, so
                // while the host property is empty every get asks Host again.
                if (socialLoginInfo == null)
                {
                    var info = Host.GetProperty("socialloginobject");
                    if (!string.IsNullOrEmpty(info))
                        socialLoginInfo = Utils.FromJson<SocialLoginServiceInfo>(info);
                }
                return socialLoginInfo;
            }
        }

        /// <summary>
        /// Refers to the recent 'user_name=value' referenced by user to add this service.
        /// </summary>
        public SocialInfo SocialInfo 
        {
            get
            {
                // Evaluated once per instance. The flag blocks a retry even when the result was
                // null, so login info that arrives later is not picked up.
                if (socialInfo == null && !isSocialInfoChecked)
                {
                    // Hands over the login's socialinfo only when the login's service maps to this
                    // channel's service name, compared ignoring case.
                    socialInfo = (SocialLoginInfo != null && GetServiceName().Equals(
                        CoreAddinManager.GetServiceNameBySocialLogin(SocialLoginInfo.service), 
                        StringComparison.InvariantCultureIgnoreCase))
                        ? SocialLoginInfo.socialinfo : null;

                    isSocialInfoChecked = true;
                }
                return socialInfo; 
            }
        }
    }
}
