function registerAccount() {
    var user = document.getElementById("user").value;
    var password = document.getElementById("password").value;
    var credential = "Basic " + window.btoa(user + ":" + password);
    window.client.invoke(function (external) {
        return external.Config.InvokeRegisterAccount(credential);
    }, function (error) {
        document.getElementById("message").innerText = error ? "error " + error.code + " " + error.detail : "OK";
        if (!error) window.external.Bootstrap();
    });
}
