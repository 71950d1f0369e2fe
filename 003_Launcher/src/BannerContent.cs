/*
 * Builds the list that Banner exposes, either as one default entry taken from resource strings or
 * from web banner data plus optional broadcast entries. Each builder makes a fresh list and
 * assigns it to Banner at the end, replacing any earlier list. BannerEntity is the plain record
 * that each entry fills.
 */
namespace Launcher
{
    using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
    using System.Collections.Generic;

    public class BannerContent
    {
		private readonly string _name = "BannerContent";
		private List<BannerEntity> _banner;
		public string Name
		{
			get
			{
				return _name;
			}
		}

		public List<BannerEntity> Banner
		{
			get
			{
				return _banner;
			}
			set
			{
				_banner = value;
			}
		}

		public void CreateDefault()
        {
            List<BannerEntity> entities = new List<BannerEntity>();
            BannerEntity entity = new BannerEntity();
            // The Guid suffix keeps each static id distinct, even when the default entry is built
            // more than once.
            entity.Id = "static_banner_" + System.Guid.NewGuid();
            entity.Url = Launcher.Properties.Resources.lorlalin_txt_MainTab_Banner_Url;
            entity.Image = Launcher.Properties.Resources.lorlalin_txt_MainTab_Banner_Image;
            entity.AlternativeImage = Launcher.Properties.Resources.lorlalin_txt_MainTab_Banner_AlternativeImage;
            entity.DefaultContent = true;
            entities.Add(entity);
            Banner = entities;
        }

        /// <summary>
        /// Builds the same entry as CreateDefault but returns the list instead of assigning it, so
        /// CreateFromWeb can still add broadcasts to it.
        /// </summary>
        private List<BannerEntity> CreateDefaultEntities()
        {
            List<BannerEntity> entities = new List<BannerEntity>();
            BannerEntity entity = new BannerEntity();
            entity.Id = "static_banner_" + System.Guid.NewGuid();
            entity.Url = Launcher.Properties.Resources.lorlalin_txt_MainTab_Banner_Url;
            entity.Image = Launcher.Properties.Resources.lorlalin_txt_MainTab_Banner_Image;
            entity.AlternativeImage = Launcher.Properties.Resources.lorlalin_txt_MainTab_Banner_AlternativeImage;
            entity.DefaultContent = true;
            entities.Add(entity);
            return entities;
        }

        public void CreateFromWeb(List<Models.Banner> web, List<Models.BroadcastBanner> broadcasts = null)
        {
            List<BannerEntity> entities = new List<BannerEntity>();
            // Only a null web list falls back to the default entry; an empty list gives no web
            // entries and no default, so Banner can end up empty.
            if(web == null)
            {
                entities = this.CreateDefaultEntities();
            } else {
                foreach (Models.Banner value in web)
                {
                    BannerEntity entity = new BannerEntity();
                    entity.Id = "static_banner_" + System.Guid.NewGuid();
                    entity.Url = value.url;
                    entity.Image = value.image;
                    entity.AlternativeImage = value.image_alternative;
                    // Web entries keep the server id in BannerId and leave DefaultContent false.
                    entity.BannerId = value.id;
                    entities.Add(entity);
                }
            }
            if(broadcasts != null)
            {
                foreach (Models.BroadcastBanner broadcast in broadcasts)
                {
                    BannerEntity entity = new BannerEntity();
                    // Broadcasts use videoId as the Id instead of a generated static id, and
                    // BannerId stays 0.
                    entity.Id = broadcast.videoId;
                    entity.Url = broadcast.url;
                    entity.Image = broadcast.image;
                    entity.AlternativeImage = broadcast.image_alternative;
                    // Inserting each broadcast at index 0 puts them ahead of all web banners in
                    // reverse order: broadcasts A then B, with web W, give B, A, W.
                    entities.Insert(0, entity);
                }
            }
            Banner = entities;
        }
    }

    public class BannerEntity
    {
		private string _id;
		private string _url;
		private string _image;
		private string _alternativeImage;
		private int _bannerId;
		private bool _defaultContent;
		public string Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
			}
		}

		public string Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
			}
		}

		public string AlternativeImage
		{
			get
			{
				return _alternativeImage;
			}
			set
			{
				_alternativeImage = value;
			}
		}

		public int BannerId
		{
			get
			{
				return _bannerId;
			}
			set
			{
				_bannerId = value;
			}
		}

		public bool DefaultContent
		{
			get
			{
				return _defaultContent;
			}
			set
			{
				_defaultContent = value;
			}
		}
	}
}
