namespace InstUtil.com.quamelix.api {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="XbsControllerBinding", Namespace="urn:XbsControllerwsdl")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Exclusion))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Exclusion2))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(XbsLanguage))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SerializableFile))]
    public class XbsControllerService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback EC492444A7AB44f9B404A91314EB0E17OperationCompleted;
        
        private System.Threading.SendOrPostCallback AE544FF87C1E4905AA1F890513E5F609OperationCompleted;
        
        private System.Threading.SendOrPostCallback A2D3F188F173497A8651CCEB1937FD1FOperationCompleted;
        
        private System.Threading.SendOrPostCallback logsysinfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback get_useripOperationCompleted;
        
        private System.Threading.SendOrPostCallback B3AF8ED0DEBD4a8385062897AB11ABF1OperationCompleted;
        
        private System.Threading.SendOrPostCallback get_updatesOperationCompleted;
        
        private System.Threading.SendOrPostCallback get_updates2OperationCompleted;
        
        private System.Threading.SendOrPostCallback get_upd_castOperationCompleted;
        
        private System.Threading.SendOrPostCallback get_exclusion2OperationCompleted;
        
        private System.Threading.SendOrPostCallback get_exclusionOperationCompleted;
        
        private System.Threading.SendOrPostCallback get_maxpixelsbydatarateOperationCompleted;
        
        private System.Threading.SendOrPostCallback get_maxdataratebypixelsOperationCompleted;
        
        private System.Threading.SendOrPostCallback get_hintsresfilesOperationCompleted;
        
        private System.Threading.SendOrPostCallback get_hintsresfiles2OperationCompleted;
        
        private System.Threading.SendOrPostCallback get_servicenamebyparentidOperationCompleted;
        
        private System.Threading.SendOrPostCallback logOperationCompleted;
        
        private System.Threading.SendOrPostCallback get_xsplitprofile2OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserUrlUpdatesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLanguageUpdatesOperationCompleted;
        
        private System.Threading.SendOrPostCallback logdbgviewOperationCompleted;
        
        private System.Threading.SendOrPostCallback logdbgview2OperationCompleted;
        
        private System.Threading.SendOrPostCallback F6A5642A7B4C4d5F81DB31DA02E95C65OperationCompleted;
        
        private System.Threading.SendOrPostCallback E12907443EB245D78C3CB986A1F3CA66OperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public XbsControllerService() {
            this.Url = global::InstUtil.Properties.Settings.Default.QuameLix_Plugin_Installer_com_quamelix_api_XbsControllerService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event EC492444A7AB44f9B404A91314EB0E17CompletedEventHandler EC492444A7AB44f9B404A91314EB0E17Completed;
        
        public event AE544FF87C1E4905AA1F890513E5F609CompletedEventHandler AE544FF87C1E4905AA1F890513E5F609Completed;
        
        public event A2D3F188F173497A8651CCEB1937FD1FCompletedEventHandler A2D3F188F173497A8651CCEB1937FD1FCompleted;
        
        public event logsysinfoCompletedEventHandler logsysinfoCompleted;
        
        public event get_useripCompletedEventHandler get_useripCompleted;
        
        public event B3AF8ED0DEBD4a8385062897AB11ABF1CompletedEventHandler B3AF8ED0DEBD4a8385062897AB11ABF1Completed;
        
        public event get_updatesCompletedEventHandler get_updatesCompleted;
        
        public event get_updates2CompletedEventHandler get_updates2Completed;
        
        public event get_upd_castCompletedEventHandler get_upd_castCompleted;
        
        public event get_exclusion2CompletedEventHandler get_exclusion2Completed;
        
        public event get_exclusionCompletedEventHandler get_exclusionCompleted;
        
        public event get_maxpixelsbydatarateCompletedEventHandler get_maxpixelsbydatarateCompleted;
        
        public event get_maxdataratebypixelsCompletedEventHandler get_maxdataratebypixelsCompleted;
        
        public event get_hintsresfilesCompletedEventHandler get_hintsresfilesCompleted;
        
        public event get_hintsresfiles2CompletedEventHandler get_hintsresfiles2Completed;
        
        public event get_servicenamebyparentidCompletedEventHandler get_servicenamebyparentidCompleted;
        
        public event logCompletedEventHandler logCompleted;
        
        public event get_xsplitprofile2CompletedEventHandler get_xsplitprofile2Completed;
        
        public event GetUserUrlUpdatesCompletedEventHandler GetUserUrlUpdatesCompleted;
        
        public event GetLanguageUpdatesCompletedEventHandler GetLanguageUpdatesCompleted;
        
        public event logdbgviewCompletedEventHandler logdbgviewCompleted;
        
        public event logdbgview2CompletedEventHandler logdbgview2Completed;
        
        public event F6A5642A7B4C4d5F81DB31DA02E95C65CompletedEventHandler F6A5642A7B4C4d5F81DB31DA02E95C65Completed;
        
        public event E12907443EB245D78C3CB986A1F3CA66CompletedEventHandler E12907443EB245D78C3CB986A1F3CA66Completed;
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#EC492444A7AB44f9B404A91314EB0E17", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string EC492444A7AB44f9B404A91314EB0E17(string p1, string p2, string p3) {
            object[] results = this.Invoke("EC492444A7AB44f9B404A91314EB0E17", new object[] {
                        p1,
                        p2,
                        p3});
            return ((string)(results[0]));
        }
        
        public void EC492444A7AB44f9B404A91314EB0E17Async(string p1, string p2, string p3) {
            this.EC492444A7AB44f9B404A91314EB0E17Async(p1, p2, p3, null);
        }
        
        public void EC492444A7AB44f9B404A91314EB0E17Async(string p1, string p2, string p3, object userState) {
            if ((this.EC492444A7AB44f9B404A91314EB0E17OperationCompleted == null)) {
                this.EC492444A7AB44f9B404A91314EB0E17OperationCompleted = new System.Threading.SendOrPostCallback(this.OnEC492444A7AB44f9B404A91314EB0E17OperationCompleted);
            }
            this.InvokeAsync("EC492444A7AB44f9B404A91314EB0E17", new object[] {
                        p1,
                        p2,
                        p3}, this.EC492444A7AB44f9B404A91314EB0E17OperationCompleted, userState);
        }
        
        private void OnEC492444A7AB44f9B404A91314EB0E17OperationCompleted(object arg) {
            if ((this.EC492444A7AB44f9B404A91314EB0E17Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EC492444A7AB44f9B404A91314EB0E17Completed(this, new EC492444A7AB44f9B404A91314EB0E17CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#AE544FF87C1E4905AA1F890513E5F609", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string AE544FF87C1E4905AA1F890513E5F609(int p1, string p2, string p3, string p4) {
            object[] results = this.Invoke("AE544FF87C1E4905AA1F890513E5F609", new object[] {
                        p1,
                        p2,
                        p3,
                        p4});
            return ((string)(results[0]));
        }
        
        public void AE544FF87C1E4905AA1F890513E5F609Async(int p1, string p2, string p3, string p4) {
            this.AE544FF87C1E4905AA1F890513E5F609Async(p1, p2, p3, p4, null);
        }
        
        public void AE544FF87C1E4905AA1F890513E5F609Async(int p1, string p2, string p3, string p4, object userState) {
            if ((this.AE544FF87C1E4905AA1F890513E5F609OperationCompleted == null)) {
                this.AE544FF87C1E4905AA1F890513E5F609OperationCompleted = new System.Threading.SendOrPostCallback(this.OnAE544FF87C1E4905AA1F890513E5F609OperationCompleted);
            }
            this.InvokeAsync("AE544FF87C1E4905AA1F890513E5F609", new object[] {
                        p1,
                        p2,
                        p3,
                        p4}, this.AE544FF87C1E4905AA1F890513E5F609OperationCompleted, userState);
        }
        
        private void OnAE544FF87C1E4905AA1F890513E5F609OperationCompleted(object arg) {
            if ((this.AE544FF87C1E4905AA1F890513E5F609Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AE544FF87C1E4905AA1F890513E5F609Completed(this, new AE544FF87C1E4905AA1F890513E5F609CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#A2D3F188F173497A8651CCEB1937FD1F", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string A2D3F188F173497A8651CCEB1937FD1F(int id, string hash, int choice, int reason) {
            object[] results = this.Invoke("A2D3F188F173497A8651CCEB1937FD1F", new object[] {
                        id,
                        hash,
                        choice,
                        reason});
            return ((string)(results[0]));
        }
        
        public void A2D3F188F173497A8651CCEB1937FD1FAsync(int id, string hash, int choice, int reason) {
            this.A2D3F188F173497A8651CCEB1937FD1FAsync(id, hash, choice, reason, null);
        }
        
        public void A2D3F188F173497A8651CCEB1937FD1FAsync(int id, string hash, int choice, int reason, object userState) {
            if ((this.A2D3F188F173497A8651CCEB1937FD1FOperationCompleted == null)) {
                this.A2D3F188F173497A8651CCEB1937FD1FOperationCompleted = new System.Threading.SendOrPostCallback(this.OnA2D3F188F173497A8651CCEB1937FD1FOperationCompleted);
            }
            this.InvokeAsync("A2D3F188F173497A8651CCEB1937FD1F", new object[] {
                        id,
                        hash,
                        choice,
                        reason}, this.A2D3F188F173497A8651CCEB1937FD1FOperationCompleted, userState);
        }
        
        private void OnA2D3F188F173497A8651CCEB1937FD1FOperationCompleted(object arg) {
            if ((this.A2D3F188F173497A8651CCEB1937FD1FCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.A2D3F188F173497A8651CCEB1937FD1FCompleted(this, new A2D3F188F173497A8651CCEB1937FD1FCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#logsysinfo", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public int logsysinfo(int id, string hash, string data, string checksum) {
            object[] results = this.Invoke("logsysinfo", new object[] {
                        id,
                        hash,
                        data,
                        checksum});
            return ((int)(results[0]));
        }
        
        public void logsysinfoAsync(int id, string hash, string data, string checksum) {
            this.logsysinfoAsync(id, hash, data, checksum, null);
        }
        
        public void logsysinfoAsync(int id, string hash, string data, string checksum, object userState) {
            if ((this.logsysinfoOperationCompleted == null)) {
                this.logsysinfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogsysinfoOperationCompleted);
            }
            this.InvokeAsync("logsysinfo", new object[] {
                        id,
                        hash,
                        data,
                        checksum}, this.logsysinfoOperationCompleted, userState);
        }
        
        private void OnlogsysinfoOperationCompleted(object arg) {
            if ((this.logsysinfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logsysinfoCompleted(this, new logsysinfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_userip", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string get_userip(int id, string hash) {
            object[] results = this.Invoke("get_userip", new object[] {
                        id,
                        hash});
            return ((string)(results[0]));
        }
        
        public void get_useripAsync(int id, string hash) {
            this.get_useripAsync(id, hash, null);
        }
        
        public void get_useripAsync(int id, string hash, object userState) {
            if ((this.get_useripOperationCompleted == null)) {
                this.get_useripOperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_useripOperationCompleted);
            }
            this.InvokeAsync("get_userip", new object[] {
                        id,
                        hash}, this.get_useripOperationCompleted, userState);
        }
        
        private void Onget_useripOperationCompleted(object arg) {
            if ((this.get_useripCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_useripCompleted(this, new get_useripCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#B3AF8ED0DEBD4a8385062897AB11ABF1", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string B3AF8ED0DEBD4a8385062897AB11ABF1(int p1, string p2, string p3, string p4) {
            object[] results = this.Invoke("B3AF8ED0DEBD4a8385062897AB11ABF1", new object[] {
                        p1,
                        p2,
                        p3,
                        p4});
            return ((string)(results[0]));
        }
        
        public void B3AF8ED0DEBD4a8385062897AB11ABF1Async(int p1, string p2, string p3, string p4) {
            this.B3AF8ED0DEBD4a8385062897AB11ABF1Async(p1, p2, p3, p4, null);
        }
        
        public void B3AF8ED0DEBD4a8385062897AB11ABF1Async(int p1, string p2, string p3, string p4, object userState) {
            if ((this.B3AF8ED0DEBD4a8385062897AB11ABF1OperationCompleted == null)) {
                this.B3AF8ED0DEBD4a8385062897AB11ABF1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnB3AF8ED0DEBD4a8385062897AB11ABF1OperationCompleted);
            }
            this.InvokeAsync("B3AF8ED0DEBD4a8385062897AB11ABF1", new object[] {
                        p1,
                        p2,
                        p3,
                        p4}, this.B3AF8ED0DEBD4a8385062897AB11ABF1OperationCompleted, userState);
        }
        
        private void OnB3AF8ED0DEBD4a8385062897AB11ABF1OperationCompleted(object arg) {
            if ((this.B3AF8ED0DEBD4a8385062897AB11ABF1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.B3AF8ED0DEBD4a8385062897AB11ABF1Completed(this, new B3AF8ED0DEBD4a8385062897AB11ABF1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_updates", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string get_updates(string p1, string p2, string p3) {
            object[] results = this.Invoke("get_updates", new object[] {
                        p1,
                        p2,
                        p3});
            return ((string)(results[0]));
        }
        
        public void get_updatesAsync(string p1, string p2, string p3) {
            this.get_updatesAsync(p1, p2, p3, null);
        }
        
        public void get_updatesAsync(string p1, string p2, string p3, object userState) {
            if ((this.get_updatesOperationCompleted == null)) {
                this.get_updatesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_updatesOperationCompleted);
            }
            this.InvokeAsync("get_updates", new object[] {
                        p1,
                        p2,
                        p3}, this.get_updatesOperationCompleted, userState);
        }
        
        private void Onget_updatesOperationCompleted(object arg) {
            if ((this.get_updatesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_updatesCompleted(this, new get_updatesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_updates2", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string get_updates2(QuamelixUserInfo3 p1, ChannelInfo p2, StageInfo p3) {
            object[] results = this.Invoke("get_updates2", new object[] {
                        p1,
                        p2,
                        p3});
            return ((string)(results[0]));
        }
        
        public void get_updates2Async(QuamelixUserInfo3 p1, ChannelInfo p2, StageInfo p3) {
            this.get_updates2Async(p1, p2, p3, null);
        }
        
        public void get_updates2Async(QuamelixUserInfo3 p1, ChannelInfo p2, StageInfo p3, object userState) {
            if ((this.get_updates2OperationCompleted == null)) {
                this.get_updates2OperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_updates2OperationCompleted);
            }
            this.InvokeAsync("get_updates2", new object[] {
                        p1,
                        p2,
                        p3}, this.get_updates2OperationCompleted, userState);
        }
        
        private void Onget_updates2OperationCompleted(object arg) {
            if ((this.get_updates2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_updates2Completed(this, new get_updates2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_upd_cast", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string get_upd_cast(string userid, string p2, string p3) {
            object[] results = this.Invoke("get_upd_cast", new object[] {
                        userid,
                        p2,
                        p3});
            return ((string)(results[0]));
        }
        
        public void get_upd_castAsync(string userid, string p2, string p3) {
            this.get_upd_castAsync(userid, p2, p3, null);
        }
        
        public void get_upd_castAsync(string userid, string p2, string p3, object userState) {
            if ((this.get_upd_castOperationCompleted == null)) {
                this.get_upd_castOperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_upd_castOperationCompleted);
            }
            this.InvokeAsync("get_upd_cast", new object[] {
                        userid,
                        p2,
                        p3}, this.get_upd_castOperationCompleted, userState);
        }
        
        private void Onget_upd_castOperationCompleted(object arg) {
            if ((this.get_upd_castCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_upd_castCompleted(this, new get_upd_castCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_exclusion2", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public Exclusion2[] get_exclusion2() {
            object[] results = this.Invoke("get_exclusion2", new object[0]);
            return ((Exclusion2[])(results[0]));
        }
        
        public void get_exclusion2Async() {
            this.get_exclusion2Async(null);
        }
        
        public void get_exclusion2Async(object userState) {
            if ((this.get_exclusion2OperationCompleted == null)) {
                this.get_exclusion2OperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_exclusion2OperationCompleted);
            }
            this.InvokeAsync("get_exclusion2", new object[0], this.get_exclusion2OperationCompleted, userState);
        }
        
        private void Onget_exclusion2OperationCompleted(object arg) {
            if ((this.get_exclusion2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_exclusion2Completed(this, new get_exclusion2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_exclusion", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public Exclusion[] get_exclusion() {
            object[] results = this.Invoke("get_exclusion", new object[0]);
            return ((Exclusion[])(results[0]));
        }
        
        public void get_exclusionAsync() {
            this.get_exclusionAsync(null);
        }
        
        public void get_exclusionAsync(object userState) {
            if ((this.get_exclusionOperationCompleted == null)) {
                this.get_exclusionOperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_exclusionOperationCompleted);
            }
            this.InvokeAsync("get_exclusion", new object[0], this.get_exclusionOperationCompleted, userState);
        }
        
        private void Onget_exclusionOperationCompleted(object arg) {
            if ((this.get_exclusionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_exclusionCompleted(this, new get_exclusionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_maxpixelsbydatarate", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public int get_maxpixelsbydatarate(int datarate, int userid) {
            object[] results = this.Invoke("get_maxpixelsbydatarate", new object[] {
                        datarate,
                        userid});
            return ((int)(results[0]));
        }
        
        public void get_maxpixelsbydatarateAsync(int datarate, int userid) {
            this.get_maxpixelsbydatarateAsync(datarate, userid, null);
        }
        
        public void get_maxpixelsbydatarateAsync(int datarate, int userid, object userState) {
            if ((this.get_maxpixelsbydatarateOperationCompleted == null)) {
                this.get_maxpixelsbydatarateOperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_maxpixelsbydatarateOperationCompleted);
            }
            this.InvokeAsync("get_maxpixelsbydatarate", new object[] {
                        datarate,
                        userid}, this.get_maxpixelsbydatarateOperationCompleted, userState);
        }
        
        private void Onget_maxpixelsbydatarateOperationCompleted(object arg) {
            if ((this.get_maxpixelsbydatarateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_maxpixelsbydatarateCompleted(this, new get_maxpixelsbydatarateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_maxdataratebypixels", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public int get_maxdataratebypixels(int totalpixels, int userid) {
            object[] results = this.Invoke("get_maxdataratebypixels", new object[] {
                        totalpixels,
                        userid});
            return ((int)(results[0]));
        }
        
        public void get_maxdataratebypixelsAsync(int totalpixels, int userid) {
            this.get_maxdataratebypixelsAsync(totalpixels, userid, null);
        }
        
        public void get_maxdataratebypixelsAsync(int totalpixels, int userid, object userState) {
            if ((this.get_maxdataratebypixelsOperationCompleted == null)) {
                this.get_maxdataratebypixelsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_maxdataratebypixelsOperationCompleted);
            }
            this.InvokeAsync("get_maxdataratebypixels", new object[] {
                        totalpixels,
                        userid}, this.get_maxdataratebypixelsOperationCompleted, userState);
        }
        
        private void Onget_maxdataratebypixelsOperationCompleted(object arg) {
            if ((this.get_maxdataratebypixelsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_maxdataratebypixelsCompleted(this, new get_maxdataratebypixelsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_hintsresfiles", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public SerializableFile[] get_hintsresfiles(string csv, string culture) {
            object[] results = this.Invoke("get_hintsresfiles", new object[] {
                        csv,
                        culture});
            return ((SerializableFile[])(results[0]));
        }
        
        public void get_hintsresfilesAsync(string csv, string culture) {
            this.get_hintsresfilesAsync(csv, culture, null);
        }
        
        public void get_hintsresfilesAsync(string csv, string culture, object userState) {
            if ((this.get_hintsresfilesOperationCompleted == null)) {
                this.get_hintsresfilesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_hintsresfilesOperationCompleted);
            }
            this.InvokeAsync("get_hintsresfiles", new object[] {
                        csv,
                        culture}, this.get_hintsresfilesOperationCompleted, userState);
        }
        
        private void Onget_hintsresfilesOperationCompleted(object arg) {
            if ((this.get_hintsresfilesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_hintsresfilesCompleted(this, new get_hintsresfilesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_hintsresfiles2", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public SerializableFile[] get_hintsresfiles2(string csv, string culture, string version) {
            object[] results = this.Invoke("get_hintsresfiles2", new object[] {
                        csv,
                        culture,
                        version});
            return ((SerializableFile[])(results[0]));
        }
        
        public void get_hintsresfiles2Async(string csv, string culture, string version) {
            this.get_hintsresfiles2Async(csv, culture, version, null);
        }
        
        public void get_hintsresfiles2Async(string csv, string culture, string version, object userState) {
            if ((this.get_hintsresfiles2OperationCompleted == null)) {
                this.get_hintsresfiles2OperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_hintsresfiles2OperationCompleted);
            }
            this.InvokeAsync("get_hintsresfiles2", new object[] {
                        csv,
                        culture,
                        version}, this.get_hintsresfiles2OperationCompleted, userState);
        }
        
        private void Onget_hintsresfiles2OperationCompleted(object arg) {
            if ((this.get_hintsresfiles2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_hintsresfiles2Completed(this, new get_hintsresfiles2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_servicenamebyparentid", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string get_servicenamebyparentid(int id, string hash) {
            object[] results = this.Invoke("get_servicenamebyparentid", new object[] {
                        id,
                        hash});
            return ((string)(results[0]));
        }
        
        public void get_servicenamebyparentidAsync(int id, string hash) {
            this.get_servicenamebyparentidAsync(id, hash, null);
        }
        
        public void get_servicenamebyparentidAsync(int id, string hash, object userState) {
            if ((this.get_servicenamebyparentidOperationCompleted == null)) {
                this.get_servicenamebyparentidOperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_servicenamebyparentidOperationCompleted);
            }
            this.InvokeAsync("get_servicenamebyparentid", new object[] {
                        id,
                        hash}, this.get_servicenamebyparentidOperationCompleted, userState);
        }
        
        private void Onget_servicenamebyparentidOperationCompleted(object arg) {
            if ((this.get_servicenamebyparentidCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_servicenamebyparentidCompleted(this, new get_servicenamebyparentidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#log", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        public void log(int id, string hash, string data) {
            this.Invoke("log", new object[] {
                        id,
                        hash,
                        data});
        }
        
        public void logAsync(int id, string hash, string data) {
            this.logAsync(id, hash, data, null);
        }
        
        public void logAsync(int id, string hash, string data, object userState) {
            if ((this.logOperationCompleted == null)) {
                this.logOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogOperationCompleted);
            }
            this.InvokeAsync("log", new object[] {
                        id,
                        hash,
                        data}, this.logOperationCompleted, userState);
        }
        
        private void OnlogOperationCompleted(object arg) {
            if ((this.logCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#get_xsplitprofile2", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public QuamelixUserInfo2 get_xsplitprofile2(string email, string password, string authtoken) {
            object[] results = this.Invoke("get_xsplitprofile2", new object[] {
                        email,
                        password,
                        authtoken});
            return ((QuamelixUserInfo2)(results[0]));
        }
        
        public void get_xsplitprofile2Async(string email, string password, string authtoken) {
            this.get_xsplitprofile2Async(email, password, authtoken, null);
        }
        
        public void get_xsplitprofile2Async(string email, string password, string authtoken, object userState) {
            if ((this.get_xsplitprofile2OperationCompleted == null)) {
                this.get_xsplitprofile2OperationCompleted = new System.Threading.SendOrPostCallback(this.Onget_xsplitprofile2OperationCompleted);
            }
            this.InvokeAsync("get_xsplitprofile2", new object[] {
                        email,
                        password,
                        authtoken}, this.get_xsplitprofile2OperationCompleted, userState);
        }
        
        private void Onget_xsplitprofile2OperationCompleted(object arg) {
            if ((this.get_xsplitprofile2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.get_xsplitprofile2Completed(this, new get_xsplitprofile2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#GetUserUrlUpdates", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string GetUserUrlUpdates(string userid, string version) {
            object[] results = this.Invoke("GetUserUrlUpdates", new object[] {
                        userid,
                        version});
            return ((string)(results[0]));
        }
        
        public void GetUserUrlUpdatesAsync(string userid, string version) {
            this.GetUserUrlUpdatesAsync(userid, version, null);
        }
        
        public void GetUserUrlUpdatesAsync(string userid, string version, object userState) {
            if ((this.GetUserUrlUpdatesOperationCompleted == null)) {
                this.GetUserUrlUpdatesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserUrlUpdatesOperationCompleted);
            }
            this.InvokeAsync("GetUserUrlUpdates", new object[] {
                        userid,
                        version}, this.GetUserUrlUpdatesOperationCompleted, userState);
        }
        
        private void OnGetUserUrlUpdatesOperationCompleted(object arg) {
            if ((this.GetUserUrlUpdatesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserUrlUpdatesCompleted(this, new GetUserUrlUpdatesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#GetLanguageUpdates", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public XbsLanguage[] GetLanguageUpdates(XbsLanguage[] request) {
            object[] results = this.Invoke("GetLanguageUpdates", new object[] {
                        request});
            return ((XbsLanguage[])(results[0]));
        }
        
        public void GetLanguageUpdatesAsync(XbsLanguage[] request) {
            this.GetLanguageUpdatesAsync(request, null);
        }
        
        public void GetLanguageUpdatesAsync(XbsLanguage[] request, object userState) {
            if ((this.GetLanguageUpdatesOperationCompleted == null)) {
                this.GetLanguageUpdatesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLanguageUpdatesOperationCompleted);
            }
            this.InvokeAsync("GetLanguageUpdates", new object[] {
                        request}, this.GetLanguageUpdatesOperationCompleted, userState);
        }
        
        private void OnGetLanguageUpdatesOperationCompleted(object arg) {
            if ((this.GetLanguageUpdatesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLanguageUpdatesCompleted(this, new GetLanguageUpdatesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#logdbgview", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        public void logdbgview(int id, string hash, string data, string msg) {
            this.Invoke("logdbgview", new object[] {
                        id,
                        hash,
                        data,
                        msg});
        }
        
        public void logdbgviewAsync(int id, string hash, string data, string msg) {
            this.logdbgviewAsync(id, hash, data, msg, null);
        }
        
        public void logdbgviewAsync(int id, string hash, string data, string msg, object userState) {
            if ((this.logdbgviewOperationCompleted == null)) {
                this.logdbgviewOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogdbgviewOperationCompleted);
            }
            this.InvokeAsync("logdbgview", new object[] {
                        id,
                        hash,
                        data,
                        msg}, this.logdbgviewOperationCompleted, userState);
        }
        
        private void OnlogdbgviewOperationCompleted(object arg) {
            if ((this.logdbgviewCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logdbgviewCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#logdbgview2", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        public void logdbgview2(int id, string hash, string data, string msg) {
            this.Invoke("logdbgview2", new object[] {
                        id,
                        hash,
                        data,
                        msg});
        }
        
        public void logdbgview2Async(int id, string hash, string data, string msg) {
            this.logdbgview2Async(id, hash, data, msg, null);
        }
        
        public void logdbgview2Async(int id, string hash, string data, string msg, object userState) {
            if ((this.logdbgview2OperationCompleted == null)) {
                this.logdbgview2OperationCompleted = new System.Threading.SendOrPostCallback(this.Onlogdbgview2OperationCompleted);
            }
            this.InvokeAsync("logdbgview2", new object[] {
                        id,
                        hash,
                        data,
                        msg}, this.logdbgview2OperationCompleted, userState);
        }
        
        private void Onlogdbgview2OperationCompleted(object arg) {
            if ((this.logdbgview2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logdbgview2Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#F6A5642A7B4C4d5F81DB31DA02E95C65", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string F6A5642A7B4C4d5F81DB31DA02E95C65(int p1, string p2, string p3) {
            object[] results = this.Invoke("F6A5642A7B4C4d5F81DB31DA02E95C65", new object[] {
                        p1,
                        p2,
                        p3});
            return ((string)(results[0]));
        }
        
        public void F6A5642A7B4C4d5F81DB31DA02E95C65Async(int p1, string p2, string p3) {
            this.F6A5642A7B4C4d5F81DB31DA02E95C65Async(p1, p2, p3, null);
        }
        
        public void F6A5642A7B4C4d5F81DB31DA02E95C65Async(int p1, string p2, string p3, object userState) {
            if ((this.F6A5642A7B4C4d5F81DB31DA02E95C65OperationCompleted == null)) {
                this.F6A5642A7B4C4d5F81DB31DA02E95C65OperationCompleted = new System.Threading.SendOrPostCallback(this.OnF6A5642A7B4C4d5F81DB31DA02E95C65OperationCompleted);
            }
            this.InvokeAsync("F6A5642A7B4C4d5F81DB31DA02E95C65", new object[] {
                        p1,
                        p2,
                        p3}, this.F6A5642A7B4C4d5F81DB31DA02E95C65OperationCompleted, userState);
        }
        
        private void OnF6A5642A7B4C4d5F81DB31DA02E95C65OperationCompleted(object arg) {
            if ((this.F6A5642A7B4C4d5F81DB31DA02E95C65Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.F6A5642A7B4C4d5F81DB31DA02E95C65Completed(this, new F6A5642A7B4C4d5F81DB31DA02E95C65CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:XbsControllerwsdl#E12907443EB245D78C3CB986A1F3CA66", RequestNamespace="urn:XbsControllerwsdl", ResponseNamespace="urn:XbsControllerwsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string E12907443EB245D78C3CB986A1F3CA66(int p1, string p2) {
            object[] results = this.Invoke("E12907443EB245D78C3CB986A1F3CA66", new object[] {
                        p1,
                        p2});
            return ((string)(results[0]));
        }
        
        public void E12907443EB245D78C3CB986A1F3CA66Async(int p1, string p2) {
            this.E12907443EB245D78C3CB986A1F3CA66Async(p1, p2, null);
        }
        
        public void E12907443EB245D78C3CB986A1F3CA66Async(int p1, string p2, object userState) {
            if ((this.E12907443EB245D78C3CB986A1F3CA66OperationCompleted == null)) {
                this.E12907443EB245D78C3CB986A1F3CA66OperationCompleted = new System.Threading.SendOrPostCallback(this.OnE12907443EB245D78C3CB986A1F3CA66OperationCompleted);
            }
            this.InvokeAsync("E12907443EB245D78C3CB986A1F3CA66", new object[] {
                        p1,
                        p2}, this.E12907443EB245D78C3CB986A1F3CA66OperationCompleted, userState);
        }
        
        private void OnE12907443EB245D78C3CB986A1F3CA66OperationCompleted(object arg) {
            if ((this.E12907443EB245D78C3CB986A1F3CA66Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.E12907443EB245D78C3CB986A1F3CA66Completed(this, new E12907443EB245D78C3CB986A1F3CA66CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
