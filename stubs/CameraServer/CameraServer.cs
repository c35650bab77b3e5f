// Stand-in for the camera server: serves a folder's files in name order, round and round, as image.jpg.
// PREFIX FOLDER [USERNAME PASSWORD], e.g. http://127.0.0.1:8080/ stubs/CameraServer/frames cam pw
using System.Net;
using System.Text;

CameraServer.Start(args);
Console.WriteLine("Serving " + args[0]);
Thread.Sleep(Timeout.Infinite);

public static class CameraServer
{
    public static void Start(string[] args)
    {
        string[] frames = Directory.GetFiles(args[1]).Order(StringComparer.Ordinal).ToArray();
        string authorization = args.Length > 2 ? "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[2] + ":" + args[3])) : null;
        var listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        Task.Run(async () =>
        {
            for (int next = 0; ; )
            {
                var context = await listener.GetContextAsync();
                if (authorization != null && context.Request.Headers["Authorization"] != authorization)
                {
                    context.Response.StatusCode = 401;
                }
                else if (!context.Request.Url.AbsolutePath.EndsWith("/image.jpg"))
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    context.Response.ContentType = "image/jpeg";
                    await context.Response.OutputStream.WriteAsync(File.ReadAllBytes(frames[next++ % frames.Length]));
                }

                context.Response.Close();
            }
        });
    }
}
