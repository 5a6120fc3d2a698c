/*
 * Loads a level from XML into separate object lists and runs its per-frame update, collision and
 * draw passes. loadTemplate must run first to fill the name table that LoadList uses to choose
 * each object's class. loadMap then clears the lists, places the player and fills environment,
 * enemies, scenery and items. After that, loadSprites gives every object its images. Each frame
 * updateLevel updates objects near the camera and returns true once SetFinished has been called.
 * Levelfile separately holds one entry of a level list with its unlock code.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using System.Xml;
using System.IO;


namespace tailcat {
    /// <summary>
    /// One level-list entry read from XML attributes; it counts as unlocked when code equals id
    /// squared.
    /// </summary>
    public class Levelfile {
        public int id;
        public int code;
        public string name;
        public string file;
        bool unlocked;

        /// <summary>
        /// The id, name, file and code attributes are required. A missing one throws
        /// NullReferenceException, and a non-numeric id or code throws FormatException.
        /// </summary>
        public Levelfile(XmlNode node){
            id = Convert.ToInt32(node.Attributes["id"].Value);
            name = node.Attributes["name"].Value;
            file = node.Attributes["file"].Value;
            code = Convert.ToInt32(node.Attributes["code"].Value);
            unlocked = (id*id == code);
        }
        public int GenerateCode(){
            // When unlocked, code becomes id squared, for example 9 for id 3. When locked, it is a
            // random value from id²+1 to id²+49 (10 to 58 for id 3), which can never equal id², so
            // the entry stays locked when read again.
            if (unlocked) code = id * id;
            else{
                Random rnd = new Random();
                code = rnd.Next(id * id + 1, id * id + 50);
            }
            return code;
        }

    }
	public class Level
	{
        public const int OFFSCREEN_TO_UPDATE = 500;
		private XmlDocument currentLevelFile;		
		private LinkedList<GameObject> m_scenery;
		private LinkedList<GameObject> m_environment;

		ResourceNameTable table;

		private LinkedList<GameObject> m_enemies;

        private LinkedList<GameObject> m_items;

        /// <summary>
        /// Static, so every Level shares one list; each Level constructor replaces it, and Shooter
        /// appends its bullet here directly.
        /// </summary>
        public static LinkedList<GameObject> m_projectiles;

		private bool bFinished;

		public Level(string xmlfilename)
		{
			m_scenery = new LinkedList<GameObject> ();
			m_environment = new LinkedList<GameObject> ();
			m_enemies = new LinkedList<GameObject> ();
            m_items = new LinkedList<GameObject>();
            m_projectiles = new LinkedList<GameObject>();
			bFinished = false;
		}

		/// <summary>
		/// The order decides which category sees the others' changes first in a frame. The return
		/// value stays true until loadMap resets it.
		/// </summary>
		public bool updateLevel(Camera camera, GameTime gt)
		{
			updateScenery (camera,gt);
			updateEnvironment (camera,gt);
			updateEnemies (camera,gt);
            updateItems(camera, gt);
            updateProjectiles(camera, gt);
			return bFinished;
		}

        public void parseMessages(Camera camera)
        {
            // The foreach casts each element to Enemy, so the enemy list must hold only Enemy
            // objects or it throws InvalidCastException; updateEnemies has the same rule.
            foreach (Enemy go in m_enemies)
            {
                if (go != null && isInUpdateView(camera, go.PosX, go.PosY))
                {
                    go.parseMessages();
                }
            }
        }

		public void updateScenery(Camera camera, GameTime gt)
		{			
			foreach (GameObject go in m_scenery)
			{
				if (go != null && isInUpdateView(camera, go.PosX, go.PosY))
				{
					go.update (gt);
				}
			}
			
		}
		public void updateEnvironment(Camera camera, GameTime gt)
		{		
			foreach (GameObject go in m_environment)
			{
				    if (go != null && isInUpdateView(camera, go.PosX, go.PosY))
				    {
					    go.update (gt);
				    }
			}

		}
		public void updateEnemies(Camera camera, GameTime gt)
		{
            // Dead enemies are collected first and removed after the loop, because changing a
            // LinkedList during enumeration makes the enumerator throw. Only enemies inside the
            // update view are checked for death.
            List<Enemy> deadEnemies = new List<Enemy>();
			foreach (Enemy go in m_enemies)
			{
				    if (go != null && isInUpdateView(camera, go.PosX, go.PosY))
				    {
					    go.update (gt);
                        if (go.isDead()) deadEnemies.Add(go);
                    }
			}
            if (deadEnemies.Count > 0)
            {
                foreach (Enemy dead in deadEnemies)
                {
                    
                    // A dead Shooter's bullet leaves the shared projectile list with it; otherwise
                    // updateProjectiles would keep updating it.
                    foreach (AI ai in dead.AI)
                    {
                        if (ai is Shooter) m_projectiles.Remove(((Shooter)ai).bullet);
                    }
                    m_enemies.Remove(dead);
                }
            }
            deadEnemies.Clear();
            
		}
        public void updateItems(Camera camera, GameTime gt)
        {
            List<GameObject> removal = new List<GameObject>();
            foreach (GameObject go in m_items)
            {
                if (go != null && isInUpdateView(camera, go.PosX, go.PosY))
                {
                    go.update(gt);
                }
                // The eaten check runs for every fruit, even outside the update view, so eaten
                // fruit far from the camera is still removed.
                if (go is Fruit)
                {
                    if (((Fruit)go).isEaten())
                    {
                        removal.Add(go);
                    }
                }
            }
            if (removal.Count > 0)
            {
                foreach (GameObject go in removal)
                {
                    m_items.Remove(go);
                }
            }
            removal.Clear();
        }
        public void updateProjectiles(Camera camera, GameTime gt)
        {
            // Projectiles are updated wherever they are, with no camera test.
            foreach (GameObject go in m_projectiles)
            {
                if (go != null)
                {
                    go.update(gt);
                }
            }
        }
        /// <summary>
        /// Later categories are drawn after earlier ones, so with a batch that keeps call order,
        /// projectiles appear on top.
        /// </summary>
        public void drawLevel(SpriteBatch sb, Camera camera, GameTime gt)
        {
            drawScenery(sb, camera, gt);
            drawEnvironment(sb, camera, gt);
            drawEnemies(sb, camera, gt);
            drawItems(sb, camera, gt);
            drawProjectiles(sb, camera, gt);
        }
		public void drawScenery(SpriteBatch sb, Camera camera, GameTime gt)
		{			
			foreach (GameObject go in m_scenery)
			{
                // An object is drawn only if it is visible and its position lies within one camera
                // size of the camera, a tighter box than the update test.
                if (go != null && go.isVisible() && isInDrawView(camera, go.PosX, go.PosY))
                {
                    go.draw(sb, camera, gt);
                }
			}
			
		}
		public void drawEnvironment(SpriteBatch sb, Camera camera, GameTime gt)
		{			
			foreach (GameObject go in m_environment)
			{
                if (go != null && go.isVisible() && isInDrawView(camera, go.PosX, go.PosY))
                {
                    go.draw(sb, camera, gt);
                }
			}

		}
		public void drawEnemies(SpriteBatch sb, Camera camera, GameTime gt)
		{			
			foreach (GameObject go in m_enemies)
			{
                if (go != null && go.isVisible() && isInDrawView(camera, go.PosX, go.PosY))
                {
                    go.draw(sb, camera, gt);
                }
			}
			
		}
        public void drawItems(SpriteBatch sb, Camera camera, GameTime gt)
        {
            foreach (GameObject go in m_items)
            {
                if (go != null && go.isVisible() && isInDrawView(camera, go.PosX, go.PosY))
                {
                    go.draw(sb, camera, gt);
                }
            }

        }
        public void drawProjectiles(SpriteBatch sb, Camera camera, GameTime gt)
        {
            foreach (GameObject go in m_projectiles)
            {
                if (go != null && go.isVisible() && isInDrawView(camera, go.PosX, go.PosY))
                {
                    go.draw(sb, camera, gt);
                }
            }
        }

        /// <summary>
        /// Must run before loadMap, since LoadList reads every object's subtype, sizes and source
        /// from this table.
        /// </summary>
        public void loadTemplate(string filename, ContentManager c)
        {
            table = new ResourceNameTable();
            table.LoadTemplate(filename,c);

        }

        /// <summary>
        /// Builds objects from the children of the first element named by tag. Each child needs
        /// name, X, Y and D attributes; only a D of LEFT clears facing right.
        /// </summary>
        private void LoadList(XmlDocument xml, LinkedList<GameObject> dstList, string tag, ContentManager c, Player p)
        {
            XmlNodeList sList = xml.GetElementsByTagName(tag);

            // XmlNodeList's indexer returns null when nothing matched, so a missing section loads
            // nothing.
            if (sList[0] == null) return;

            GameObject currentObject;
            String objName;
            float newX, newY;
            bool dir;

            ObjectInfo addInfo;

            foreach (XmlNode node in sList[0].ChildNodes)
            {
                // Skips whitespace, comments and other children that are not elements.
                if (node.NodeType != XmlNodeType.Element) continue;
                objName = node.Attributes.GetNamedItem("name").Value;
                newX = Convert.ToSingle(node.Attributes.GetNamedItem("X").Value);
                newY = Convert.ToSingle(node.Attributes.GetNamedItem("Y").Value);

                dir = true;
                if (node.Attributes.GetNamedItem("D").Value == "LEFT")
                {
                    dir = false;
                }
                // The template subtype chooses the class. Any subtype not listed below becomes an
                // Enemy, and an unknown enemy subtype falls back to TUNA.
                addInfo = table[objName];
                String objsub = table[objName].subtype;
                if (objsub == "platform") 
                {
                    currentObject = new Platform((int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src, addInfo.collX, addInfo.collY, addInfo.width, addInfo.height);
                }
                else if (objsub == "block")
                {
                    currentObject = new Block((int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src, addInfo.collX, addInfo.collY, addInfo.width, addInfo.height);
                }
                else if(objsub=="endpoint"){
						currentObject = new Endpoint(this, (int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src);
                }
                else if (objsub == "textbox")
                {
                    String t = node.Attributes.GetNamedItem("text").Value;
                    // Each text box loads the Courier New sprite font through the content manager.
                    currentObject = new TextBox(t, (int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src, c.Load<SpriteFont>("Courier New"));
                }
                else if (objsub == "dblock")
                {
                    currentObject = new DestructoBlock((int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src, addInfo.collX, addInfo.collY, addInfo.width, addInfo.height);
                }
                else if (objsub == "item") // fruit stuff
                {
                    // The template entry's name picks the fruit kind; any other name gives
                    // PLUEBERRY.
                    switch (table[objName].name)
                    {
                        case "plapple":
                            currentObject = new Fruit(Fruit.TYPE.PLAPPLE, p, (int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src, addInfo.collX, addInfo.collY, addInfo.width, addInfo.height);
                            break;
                        case "planana":
                            currentObject = new Fruit(Fruit.TYPE.PLANANA, p, (int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src, addInfo.collX, addInfo.collY, addInfo.width, addInfo.height);
                            break;
                        case "pleach":
                            currentObject = new Fruit(Fruit.TYPE.PLEACH, p, (int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src, addInfo.collX, addInfo.collY, addInfo.width, addInfo.height);
                            break;
                        default:
                            currentObject = new Fruit(Fruit.TYPE.PLUEBERRY, p, (int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src, addInfo.collX, addInfo.collY, addInfo.width, addInfo.height);
                            break;
                    }


                }
                else
                {
                        EnemyType enemyType;
                        if (objsub == "woorf")
                        {
                            enemyType = EnemyType.MONSTER;
                        }
                        else if (objsub == "murnny")
                        {
                            enemyType = EnemyType.MURNNY;
                        }
                        else if (objsub == "sadfish")
                        {
                            enemyType = EnemyType.SAD_FISH;
                        }
                        else if (objsub == "bubblefish")
                        {
                            enemyType = EnemyType.BUBBLE_FISH;
                        }
                        else if (objsub == "baygull")
                        {
                            enemyType = EnemyType.BAYGULL;
                        }
                        else if (objsub == "blank")
                        {
                            enemyType = EnemyType.BLANKY;
                        }
                        else if (objsub == "bluebank")
                        {
                            enemyType = EnemyType.BLUEBLANK;
                        }
                        else if (objsub == "eskimyu")
                        {
                            enemyType = EnemyType.ESKIMYU;
                        }
                        else if (objsub == "pengi")
                        {
                            enemyType = EnemyType.PENGI;
                        }
                        else if (objsub == "quoing")
                        {
                            enemyType = EnemyType.QOING;
                        }
                        else if (objsub == "tictac")
                        {
                            enemyType = EnemyType.TICTAC;
                        }
                        else // default to tuna
                        {
                            enemyType = EnemyType.TUNA;
                        }
                        currentObject = new Enemy(enemyType, p, (int)newX, (int)newY, addInfo.imgwidth, addInfo.imgheight, objName, addInfo.src);
                }
                currentObject.setFacingRight(dir);
                // AddFirst reverses file order, so the last entry of a section is updated and
                // drawn first and the first entry ends up drawn on top.
                dstList.AddFirst(currentObject);
                
            }
        }

        private void LoadSpecial(XmlDocument xml, ContentManager c, Player p)
        {
            // The tailcat element holds the player's start point; without it the player keeps its
            // current position.
            XmlNodeList sList = xml.GetElementsByTagName("tailcat");

            if (sList[0] == null) return;

            float startX = Convert.ToSingle(sList[0].Attributes.GetNamedItem("X").Value);
            float startY = Convert.ToSingle(sList[0].Attributes.GetNamedItem("Y").Value);

            p.PosX = startX;
            p.PosY = startY;

        }

		public void clearAll()
		{
			// Also empties the shared static projectile list, which drops bullets left from an
			// earlier map.
			m_projectiles.Clear ();
			m_environment.Clear ();
			m_enemies.Clear ();
			m_scenery.Clear ();
            m_items.Clear();
		}

		public void loadMap(string filename, ContentManager c, Player p)
		{

			if (!File.Exists(filename)) 
				{
				throw new Exception (filename + " does not exist");
			}
			// Reset before loading, so a finished flag from the previous map does not end the new
			// one.
			bFinished = false;
			clearAll ();

			XmlDocument theFile = new XmlDocument ();
			// With no resolver, loading does not fetch external DTDs or entities referenced by the
			// file.
			theFile.XmlResolver = null;
			theFile.Load (filename);

			// clearAll has already run, so Shooter bullets added while enemies load here are kept.
			LoadSpecial(theFile, c, p);
			LoadList(theFile, m_environment, "environment",c,p);
			LoadList(theFile, m_enemies, "enemies",c,p);
			LoadList(theFile, m_scenery, "scenery",c,p);
            LoadList(theFile, m_items, "items", c, p);
				
		}

        /// <summary>
        /// Call this after loadMap, since loadMap creates new objects without images.
        /// </summary>
        public void loadSprites(ImageStore store)
        {
            loadScenerySprites(store);
            loadEnvironmentSprites(store);
            loadEnemySprites(store);
            loadItemSprites(store);
            loadProjectileSprites(store);
        }
        public void loadScenerySprites(ImageStore store)
		{
			foreach(GameObject go in m_scenery)
			{
				if (go!=null)
				{
					go.loadSprites(store);
				}
			}
		}
		public void loadEnvironmentSprites(ImageStore store)
		{
			foreach(GameObject go in m_environment)
			{
				if (go!=null)
				{
					go.loadSprites (store);
				}
			}
		}
		public void loadEnemySprites(ImageStore store)
		{
			foreach(GameObject go in m_enemies)
			{
				if (go!=null)
				{
					go.loadSprites (store);
				}
			}
		}
        public void loadItemSprites(ImageStore store)
        {
            foreach (GameObject go in m_items)
            {
                if (go != null)
                {
                    go.loadSprites(store);
                }
            }
        }
        public void loadProjectileSprites(ImageStore store)
        {
            foreach (GameObject go in m_projectiles)
            {
                if (go != null)
                {
                    go.loadSprites(store);
                }
            }
        }

        public bool isInUpdateView(Camera camera, float x, float y)
        {
            // With mod 3 the box reaches 1.5 camera sizes each way. A camera at x 1000 with size_X
            // 800 updates objects with x strictly between -200 and 2200. Only the position point
            // is tested, not the object's size.
            float mod = 3f;
            return (x < camera.pos_X + mod * camera.size_X / 2) && (x > camera.pos_X - mod * camera.size_X / 2)
                && (y < camera.pos_Y + mod * camera.size_Y / 2) && (y > camera.pos_Y - mod * camera.size_Y / 2);
        }
        public bool isInDrawView(Camera camera, float x, float y)
        {
            // Reaches one camera size each way, so the same camera draws x strictly between 200
            // and 1800.
            return (x < camera.pos_X + camera.size_X*1) && (x > camera.pos_X - camera.size_X*1)
            && (y < camera.pos_Y + camera.size_Y*1) && (y > camera.pos_Y - camera.size_Y*1);
        }
		/// <summary>
		/// Endpoint objects get this level in their constructor. After this call, updateLevel
		/// returns true until loadMap runs again.
		/// </summary>
		public void SetFinished()
		{
			bFinished = true;
		}

		public void checkEnemyCollisions(Camera camera)
		{
            // Unlike the update loops, this loop has no null check. Only enemies in the update
            // view are passed to Physics.
            foreach (GameObject go in m_enemies)
            {
                if (isInUpdateView(camera, go.PosX, go.PosY))
                {
                    Physics.checkEnvironmentCollisions(go, camera, this);
                }
            }
		}

        public void checkItemCollisions(Camera camera)
		{
            foreach (GameObject go in m_items)
            {
                if (isInUpdateView(camera, go.PosX, go.PosY))
                {
                    Physics.checkEnvironmentCollisions(go, camera, this);
                }
            }
		}

		public void addEnvironment (GameObject obj)
		{
			m_environment.AddLast (obj);
		}

		public void addEnvironment (GameObject obj, int x, int y)
		{
			obj.PosX = x;
			obj.PosY = y;
			m_environment.AddLast (obj);
		}
		
		public void addScenery (GameObject obj)
		{
			m_scenery.AddLast (obj);
		}

		public void addScenery (GameObject obj, int x, int y)
		{
			obj.PosX = x;
			obj.PosY = y;
			m_scenery.AddLast (obj);
		}

		public void addEnemy (GameObject enemy)
		{
			m_enemies.AddLast (enemy);
		}

        public void addItem(GameObject item)
        {
            m_items.AddLast(item);
        }

        /// <summary>
        /// Compares each Id with the hash code of name and returns the first match or null;
        /// different strings can share a hash code.
        /// </summary>
        public GameObject getEnemy(String name)
		{
			foreach (GameObject go in m_enemies)
			{
				if (go.Id == name.GetHashCode())
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// The setters swap the list that the update, draw and load passes use.
		/// </summary>
		public LinkedList<GameObject> Scenery 
		{
			get { return m_scenery; }
			set { m_scenery = value; }
		}
		public LinkedList<GameObject> Environment
		{
			get { return m_environment; }
			set { m_environment = value; }
		}
		public LinkedList<GameObject> Enemies
		{
			get { return m_enemies; }
			set { m_enemies = value; }
		}
        public LinkedList<GameObject> Items
        {
            get { return m_items; }
            set { m_items = value; }
        }
    }
}
