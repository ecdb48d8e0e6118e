namespace ZalviRo.Secure.ProdData.ZalviRoUserPasswordCallbackWS {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ValidateSecretCompletedEventHandler(object sender, ValidateSecretCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void GivePasswordCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
