/*
 * Saves small client-side records in PlayerPrefs as LitJson text, one fixed key per record type,
 * and builds head images from cached base64 picture strings. Each Get/Save pair round-trips
 * through JsonMapper. Getters catch and log parse errors, and savers skip null arguments and log
 * failures. SetHeadImg links the picture helpers: it looks for a cached texture, otherwise
 * downloads through HttpHelper, stores the bytes with SavePicStr and reloads them. dic_textureId
 * keeps a slow download from overwriting a widget that has since been given to another user. One
 * lazily created instance, reached through Self, owns that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class StreamHelper

{
    private StreamHelper()
    {
    }
    /// <summary>
    /// Created on the first read of Self. The constructor is private, so this is the only instance.
    /// </summary>
    private static StreamHelper self = null;
    public static StreamHelper Self
    {
        get
        {
            if (self == null)
            {
                self = new StreamHelper();
            }
            return self;
        }
    }

    /// <summary>
    /// Maps a UITexture's instance id to the uid it was last asked to show. Download callbacks
    /// compare against it, so only the latest request for a widget may set its texture.
    /// </summary>
    private Dictionary<int, int> dic_textureId=new Dictionary<int, int>();

    #region 设置

    //server地址配置
    public httpServerConfig GetLocalServerConfig()
    {
        // Returns null when the key is missing or the stored JSON fails to parse, so callers must
        // handle null.
        httpServerConfig info = null;
        if (PlayerPrefs.HasKey("serverInfo"))
        {
            try
            {
                string str = PlayerPrefs.GetString("serverInfo");
                info = JsonMapper.ToObject<httpServerConfig>(str);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return info;
    }
    public void SaveLocalServerConfig(httpServerConfig info)
    {
        try
        {
            if (info != null)
            {
                string json = JsonMapper.ToJson(info);
                PlayerPrefs.SetString("serverInfo", json);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    
    //用户信息
    public void ClearUserInfo()
    {
        try
        {
            // After this, GetLocalUserInfo returns null until SaveUserInfo writes the key again.
            PlayerPrefs.DeleteKey("userInfo");
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }
    
    /// <summary>
    /// 获取本地登录信息
    /// </summary>
    /// <returns></returns>
    public LocalUserInfo GetLocalUserInfo()
    {
        // Follows the same contract as GetLocalServerConfig: it returns null when the record is
        // absent or unparsable.
        LocalUserInfo info = null;
        if (PlayerPrefs.HasKey("userInfo"))
        {
            try
            {
                string str = PlayerPrefs.GetString("userInfo");
                info = JsonMapper.ToObject<LocalUserInfo>(str);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return info;
    }
    public void SaveUserInfo(LocalUserInfo info)
    {
        try
        {
            if (info != null)
            {
                string json = JsonMapper.ToJson(info);
                PlayerPrefs.SetString("userInfo", json);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }
    public BF_RoomList GetLocalRoomList()
    {

        // Returns null when there is no saved list or the JSON is bad.
        BF_RoomList roomlist = null;
        if (PlayerPrefs.HasKey("roomList"))
        {
            try
            {
                string str = PlayerPrefs.GetString("roomList");
                roomlist = JsonMapper.ToObject<BF_RoomList>(str);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return roomlist;
    }
    public void SaveRoomList(BF_RoomList room)
    {
        try
        {
            if (room != null)
            {
                string json = JsonMapper.ToJson(room);
                PlayerPrefs.SetString("roomList", json);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }
    public PacketInfo GetPacketInfo()
    {
        PacketInfo _packet = null;
        try
        {
            // Asks the native side through VelnetraSDK.CallPlatform_API for a JSON description. A
            // null or empty reply leaves the result null, and so does any exception.
            string json = VelnetraSDK.CallPlatform_API("com.galsania.u3dpackage.utils.U3dUtils", 1, "{\"object\":\"VelnetraSDK\",\"funName\":\"PlatCallUnity3d_API\"}");
            if (json != null && json.Length > 0)
            {
                _packet = JsonMapper.ToObject<PacketInfo>(json);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return _packet;
    }

    #region pc分支数据修改转存需要方法

	public void SavePicStr(string key,WWW www){
        // Writes only when the key is absent, so a second download for the same key leaves the
        // first cached string unchanged.
        if (!PlayerPrefs.HasKey(key)){
            string s = Convert.ToBase64String(www.bytes);
            PlayerPrefs.SetString(key, s);// 存储该字符串      
            www.Dispose();
        }
    }

    public Texture2D ReadPicStr(string key)
    {
        Texture2D tex = null;
        if (PlayerPrefs.HasKey(key))
        {
            string str = PlayerPrefs.GetString(key);    // 读取该字符串     
            Byte[] _ByteArray = Convert.FromBase64String(str);

            // The 1x1 size only seeds the texture. LoadImage resizes it to the decoded image data.
            tex = new Texture2D(1, 1, TextureFormat.RGB565, false);
            tex.LoadImage(_ByteArray);
            tex.Apply();
        }
        return tex;
    }

    //修改头像显示并保存
    public void SetHeadImg(UITexture headImg, UserBase tmpUinfo){
        // Assigns whatever ResHelper returns for an empty name first, so the widget does not keep
        // the previous user's picture while the new one loads.
        headImg.mainTexture = ResHelper.Self.LoadUrlImg(string.Empty);

        string url = tmpUinfo.thead;
        int tmpuid = tmpUinfo.uid;
        int tmptextureId = headImg.GetInstanceID();
        // Records which uid this widget now belongs to and overwrites any earlier request for the
        // same widget.
        if (!dic_textureId.ContainsKey(tmptextureId))
        {
            dic_textureId.Add(tmptextureId, tmpuid);
        }
        else
        {
            dic_textureId[tmptextureId] = tmpuid;
        }

        // A URL of five characters or fewer counts as no avatar, which leaves the image set above.
        if (url.Length > 5)
        {
			// Cached pictures are keyed by the user's uid, so the same uid reuses one stored
			// string.
			string fileName =tmpUinfo.uid.ToString();
			Texture2D tex = ResHelper.Self.LoadUrlImg(fileName);
            if (tex != null)
            {
                headImg.mainTexture = tex;
            }
            else
            {
                // fileName goes in as the request tag. On success the callback caches the bytes
                // under tag and reloads them from the cache.
                HttpHelper.Self.GetHttpRes(url, fileName, (WWW www, string tag) =>
                {
                    if (string.IsNullOrEmpty(www.error))
                    {
                        SavePicStr(tag, www);
                        //适配下载速度头像重复和对应错乱问题
                        if (dic_textureId[tmptextureId] == tmpuid)
                        {
                            headImg.mainTexture = ResHelper.Self.LoadUrlImg(tag);
                        }
                    }
            }
                );
				
            }
        }
    }

    #endregion
    #endregion
    
    #region 游戏配置


    public SettingConfig GetSettingConfig()
    {
        // Unlike the getters above, this one starts from a default SettingConfig. A missing key or
        // a parse error therefore yields defaults rather than null.
        SettingConfig data = new SettingConfig();

        if (PlayerPrefs.HasKey("SoundConfig"))
        {
            try
            {
                string str = PlayerPrefs.GetString("SoundConfig");
                data = JsonMapper.ToObject<SettingConfig>(str);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return data;

    }
    public void SaveSettingConfig(SettingConfig sconfig)
    {
        try
        {
            if (sconfig != null)
            {
                string json = JsonMapper.ToJson(sconfig);
                PlayerPrefs.SetString("SoundConfig", json);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }
    #endregion

    #region 本地ios支付开关获取保存

    public dataIosPay GetIosPayConfig(){
        // Starts from a default dataIosPay, so callers always get an object even with no saved or
        // valid switch.
        dataIosPay payControl = new dataIosPay();
        if (PlayerPrefs.HasKey ("iosPay")) {
            try {
				string s = PlayerPrefs.GetString ("iosPay");
                payControl = JsonMapper.ToObject<dataIosPay>(s);
            }
            catch (Exception ex) {
                Debug.LogError (ex.Message);
            }
        }
        return payControl;
    }

    public void SaveIosPayConfig(dataIosPay data) {
        try {
            if (data != null) {
                string json = JsonMapper.ToJson(data);
				PlayerPrefs.SetString ("iosPay", json);
            }
        }
        catch (Exception ex) {
            Debug.LogError(ex.Message);
        }
    }
    #endregion
}
