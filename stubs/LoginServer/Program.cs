// Stand-in for the exam site's server, which is not part of this code: it tells this machine's time,
// and as the sign-in and licence server it refuses every look-up with -1, whatever is sent.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

WebApplication app = WebApplication.Create (args);
app.MapPost ("/{page}", (string page, HttpRequest request) => {
	IFormCollection form = request.HasFormContentType ? request.Form : FormCollection.Empty;
	Console.WriteLine (page + " " + String.Join (" ", form.Select (field => field.Key + "=" + field.Value)));
	return page == "servertime.php" ? DateTime.Now.ToString ("yyyyMMdd HHmmss") : "-1";
});
app.Run ();
