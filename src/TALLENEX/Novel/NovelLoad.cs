/*
 * Static entry points that instantiate the Tutorial or Story prefab from Resources and call
 * Initialize on its controller. The enum overloads cast to int and delegate. Common chooses the
 * prefab by novel type. CheckNovelRead plays a novel only when it is unread, and afterwards runs
 * the callback and reports the read to the API. The gallery loader marks the controller as gallery
 * before Initialize.
 */
using System;
using UnityEngine;
using Master;

/// <summary>
/// チュートリアル、ストーリーのnovelLoad汎用化
/// </summary>
namespace TALLENEX.Novel
{
  public static class NovelLoad
  {
    /// <summary>
    /// Formats to resource paths such as "Prefabs/Novel/Story".
    /// </summary>
    private const string FORMAT = "Prefabs/Novel/{0}";

    private const string PATH_TUTORIAL = "Tutorial";

    private const string PATH_STORY = "Story";

    public static void Tutorial(int novelId, Action callback = null)
    {
      var controller = (UnityEngine.Object.Instantiate(Resources.Load(string.Format(FORMAT, PATH_TUTORIAL))) as GameObject).GetComponent<TutorialController>();

      controller.Initialize(novelId, callback);
    }

    public static void Tutorial(Master.Novel.NovelID novelId, Action callback = null)
    {
      Tutorial((int)novelId, callback);
    }

    public static void Story(int novelId, Action callback = null)
    {
      var controller = (UnityEngine.Object.Instantiate(Resources.Load(string.Format(FORMAT, PATH_STORY))) as GameObject).GetComponent<StoryController>();

      controller.Initialize(novelId, callback);
    }

    public static void Story(Master.Novel.NovelID novelId, Action callback = null)
    {
      Story((int)novelId, callback);
    }

    public static void Common(Master.Novel.NovelID novelId, Master.Novel.NovelType novelType, Action callback = null)
    {
      Common((int)novelId, (int)novelType, callback);
    }

    public static void Common(int novelId, Action callback = null)
    {
      // The novel type is looked up from master data by id.
      Common(novelId, SavableSingletonBase<Master.Novel>.Instance.GetNovel(novelId).NovelType, callback);
    }

    /// <summary>
    /// A type other than TUTORIAL or STORY loads nothing and never invokes the callback.
    /// </summary>
    public static void Common(int novelId, int novelType, Action callback = null)
    {
      //1:チュートリアル 2:ストーリー
      if (novelType == (int)Master.Novel.NovelType.TUTORIAL)
      {
        Tutorial(novelId, callback);
      }
      else if (novelType == (int)Master.Novel.NovelType.STORY)
      {
        Story(novelId, callback);      
      }
    }

    public static void CheckNovelRead(Master.Novel.NovelID novelid, Master.Novel.NovelType novelType, Action callback = null)
    {
      CheckNovelRead((int)novelid, (int)novelType, callback);
    }

    public static void CheckNovelRead(int novelId, int novelType, Action callback = null)
    {
      if (!SingletonMonoBehaviour<GameManager>.Instance.UserNovel.CheckAlreadyReadNovel(novelId))
      {
        NovelLoad.Common(novelId, novelType,() =>
        {
          if (callback != null)
          {
            callback();
          }

          // The caller's callback runs first, then the read-end API is called with no completion
          // handler.
          Api.CallNovelReadEndApi(novelId, null);
        });
      }
      else if (callback != null)
      {
        // For an already read novel, the callback runs at once and nothing is shown.
        callback();
      }
    }

    public static void CheckNovelRead(int novelId, Action callback = null)
    {
      CheckNovelRead(novelId, SavableSingletonBase<Master.Novel>.Instance.GetNovel(novelId).NovelType, callback);
    }

    public static void LoadStoryByGallery(int novelId, int novelType, Action callback = null)
    {
      //1:チュートリアル 2:ストーリー
      if (novelType == (int)Master.Novel.NovelType.STORY)
      {
        var controller = (UnityEngine.Object.Instantiate(Resources.Load(string.Format(FORMAT, PATH_STORY))) as GameObject).GetComponent<StoryController>();
        // SetGallery is called before Initialize, because Initialize and the paging logic read
        // isGallery.
        controller.SetGallery();
        controller.Initialize(novelId, callback);
      }
      else
      {
        // Every type that is not STORY, including unknown ones, opens the tutorial prefab here.
        var controller = (UnityEngine.Object.Instantiate(Resources.Load(string.Format(FORMAT, PATH_TUTORIAL))) as GameObject).GetComponent<TutorialController>();
        controller.SetGallery();
        controller.Initialize(novelId, callback);
      }
    }
  }
}
