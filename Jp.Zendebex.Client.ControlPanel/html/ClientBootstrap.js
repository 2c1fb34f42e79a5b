function () {
    // Fills each element whose data-invoke names a getter, e.g. "Config.GetOwnerId"; data-field
    // picks one member of the result.
    var elements = document.getElementsByTagName("*");
    for (var i = 0; i < elements.length; i++) {
        (function (element) {
            var name = element.getAttribute("data-invoke");
            if (!name) return;
            var parts = name.split(".");
            var field = element.getAttribute("data-field");
            window.client.invoke(function (external) {
                return external[parts[0]]["Invoke" + parts[1]]();
            }, function (error, result) {
                if (error) {
                    element.innerText = "error " + error.code + " " + error.detail;
                } else {
                    var value = result !== null && field ? result[field] : result;
                    element.innerText = typeof value === "string" ? value : JSON.stringify(value);
                }
            });
        })(elements[i]);
    }
}
