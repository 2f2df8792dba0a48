// Stands in for the nursery's CMS server: the routes the app calls, on data held in memory and
// seeded from data.json.
CmsServer.Server.Build(args).Run();
