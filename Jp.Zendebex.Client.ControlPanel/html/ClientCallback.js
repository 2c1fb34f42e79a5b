function (token, code, detail, result) {
    // Arguments of Client.InvokeClientMethod: the token, then null, null and the result as JSON,
    // or the error code, its detail and the message.
    window.client.resolve(token, code, detail, result);
}
