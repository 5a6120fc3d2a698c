using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace tailcat
{
    /*
     * Resource name table was constructed to make it easier to create each object.
     * After processing each template, it stored all the useful objects in a hash object called ObjectInfo which was then accessed
     * by the map specific xml file. 
     * 
     * 
     * You should create/ delete/ modify the xml documents to add and delete sections/names/sprites/sizes etc. 
     * After updating the template XML document. You should test if everything is still loaded in via the game.
     * 
     * You can access the information from the table by using  ObjectInfo item = table["name"]; where name is the value of name in the XML object.
     * 
     * To create a new object just create the Gameobject and load the correct sprite on the particular object ObjectInfo item = table["name"]; Enemy m_enemy = new Enemy(0, 0, item.width, item.height, item.name, item.subType); 
     * 
     */
    public class ResourceNameTable: Dictionary<string, ObjectInfo>
    { 
        /*
         * This function maps out the variable names in the and resource files, so that once the user calls the object from the xml document,
         * This class finds objects and processes based off the data provided in the object. 
         */
        public void LoadTemplate(string filename, ContentManager content)
        {
            // A missing template fails the whole load with a plain Exception before any entry is
            // added.
            if (!File.Exists(filename))
            {
                throw new Exception("template " + filename + " does not exist!");
            }

                XmlDocument tf = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the template are not
                // fetched.
                tf.XmlResolver = null;
                tf.Load(filename);
                XmlAttribute attr;

                // Only these section tag names are read. For each, only the first matching element
                // counts, and an absent section is skipped.
                string[] sections = new String[] { "scenery", "environment", "enemies", "items", "special" };

                foreach (string section in sections)
                {
                    XmlNodeList loc = tf.GetElementsByTagName(section);
                    XmlNode node = loc[0];
                    if (node != null)
                    {
                        foreach (XmlNode child in node.ChildNodes){
                                // Skips comments, whitespace and text nodes between entries.
                                if (child.NodeType != XmlNodeType.Element) continue;
                                ObjectInfo info = new ObjectInfo();
                                // name, image, imgheight, imgwidth and object are required. A
                                // missing one throws a NullReferenceException, and a non-numeric
                                // size throws a FormatException.
                                info.name = child.Attributes.GetNamedItem("name").Value;
                                info.src = child.Attributes.GetNamedItem("image").Value;
                                info.imgheight = Convert.ToInt32(child.Attributes.GetNamedItem("imgheight").Value);
                                info.imgwidth = Convert.ToInt32(child.Attributes.GetNamedItem("imgwidth").Value);
                                info.subtype = child.Attributes.GetNamedItem("object").Value;
                                // Optional height and width fall back to the image size, and
                                // optional X and Y fall back to 0.
                                attr = (XmlAttribute)child.Attributes.GetNamedItem("height");
                                if(attr != null){
                                    info.height = Convert.ToInt32(attr.Value);
                                } else {
                                    info.height = info.imgheight;
                                }
                                attr = (XmlAttribute)child.Attributes.GetNamedItem("width");
                                if (attr != null)
                                {
                                    info.width = Convert.ToInt32(attr.Value);
                                }
                                else
                                {
                                    info.width = info.imgwidth;
                                }
                                attr = (XmlAttribute)child.Attributes.GetNamedItem("X");
                                if (attr != null)
                                {
                                    info.collX = Convert.ToInt32(attr.Value);
                                }
                                else
                                {
                                    info.collX = 0;
                                }
                                attr = (XmlAttribute)child.Attributes.GetNamedItem("Y");
                                if (attr != null)
                                {
                                    info.collY = Convert.ToInt32(attr.Value);
                                }
                                else
                                {
                                    info.collY = 0;
                                }
                                info.type = section.ToLower();
                                // The texture is loaded from the image attribute, so a bad asset
                                // name fails the load at this entry.
                                info.tex = content.Load<Texture2D>(info.src);
                                // A duplicate name, even across sections or from a second
                                // template, throws ArgumentException. Entries added before the
                                // failure stay in the table.
                                this.Add(info.name, info);
                        }
                    }
                }
            
        }
    }
}
