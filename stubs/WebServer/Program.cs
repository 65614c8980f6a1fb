// A plain stand-in for the product's web server: dotnet run --project stubs/WebServer -- --urls http://127.0.0.1:8089 --data DIR
using System;

string urls = "http://127.0.0.1:8089", data = "webserver-data";
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--urls") urls = args[i + 1];
    if (args[i] == "--data") data = args[i + 1];
}
Server.Build(urls, data).Run();
