// Stand-in for the camera server: serves a folder's files in turn as image.jpg. PREFIX FOLDER USERNAME PASSWORD
using System.Net;
using System.Text;

CameraServer.Start(args);
Thread.Sleep(Timeout.Infinite);

public static class CameraServer
{
    public static void Start(string[] args)
    {
        string[] frames = Directory.GetFiles(args[1]).Order(StringComparer.Ordinal).ToArray();
        string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[2] + ":" + args[3]));
        var listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        Task.Run(async () =>
        {
            for (int next = 0; ; )
            {
                var context = await listener.GetContextAsync();
                if (context.Request.Headers["Authorization"] != authorization)
                {
                    context.Response.StatusCode = 401;
                }
                else if (!context.Request.Url.AbsolutePath.EndsWith("/image.jpg"))
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    await context.Response.OutputStream.WriteAsync(File.ReadAllBytes(frames[next++ % frames.Length]));
                }

                context.Response.Close();
            }
        });
    }
}
