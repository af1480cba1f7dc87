// Stand-in for the app's outside services: starts the backend on https://localhost (port 443).
Backend.Server.Build(args).Run();
