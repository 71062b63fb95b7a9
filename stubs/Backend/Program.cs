// Stand-in of every remote service the client calls: one ASP.NET Core server, in memory, bound to loopback.
Backend.BackendServer.Build(args).Run();
