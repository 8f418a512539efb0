/*
 * Serializable record carrying a server notice's id, text, link URL and image URL.
 */
using System;

[Serializable]
public class ServerNoticeData
{
    public string id;
    public string text;
    public string link_url;
    public string image_url;
}
