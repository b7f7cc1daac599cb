/*
 * Keeps each Texture in a list and in lookups by name and by id. Ids come from a counter that
 * starts at 0, rises with each Create2DTexture and returns to 0 on Clear. Id 0 serves as the
 * fallback for name and id lookups that miss, so it must exist for those to succeed. The public
 * Texture2D-keyed dictionary is filled by none of these methods.
 */
using System;
using System.Collections.Generic;

namespace ObsaRa
{
    public class TextureManager
    {
        List<Texture> m_axTextures = new List<Texture>();
        Dictionary<string, Texture> m_msxTextures = new Dictionary<string, Texture>();
        Dictionary<uint, Texture> m_muixTextures = new Dictionary<uint, Texture>();

        public Game1 m_xGame;

        /// <summary>
        /// Not lowered by Remove, so ids are not reused until Clear.
        /// </summary>
        uint m_uiIDCounter;

        public Dictionary<Microsoft.Xna.Framework.Graphics.Texture2D, Texture> m_axt2Textures = new Dictionary<Microsoft.Xna.Framework.Graphics.Texture2D, Texture>();

        public Texture Create2DTexture(String sName)
        {
            Texture a_Texture = new Texture();
            a_Texture.ID = m_uiIDCounter;
            a_Texture.Name = sName;
            // Dictionary.Add throws on a duplicate name, so each name can be created only once.
            // The id counter is not advanced and the list is left unchanged in that case.
            m_msxTextures.Add(sName, a_Texture);
            m_muixTextures.Add(m_uiIDCounter, a_Texture);
            m_axTextures.Add(a_Texture);
            m_uiIDCounter++;
            return a_Texture;
        }

        /// <summary>
        /// Returns the live list rather than a copy; changes made through it bypass the two
        /// dictionaries.
        /// </summary>
        public List<Texture> GetAllTextures()
        {
            return m_axTextures;
        }

        /// <summary>
        /// A null or empty name returns null. An unknown name returns the texture with id 0. If
        /// none exists, this throws KeyNotFoundException.
        /// </summary>
        public Texture GetTexture(string sName)
        {
            if (String.IsNullOrEmpty(sName))
                return null;
            if (m_msxTextures.ContainsKey(sName))
            {
                return m_msxTextures[sName];
            }
            else
            {
                return m_muixTextures[0];
            }
        }

        /// <summary>
        /// Unlike GetTexture, a null name makes ContainsKey throw ArgumentNullException here.
        /// </summary>
        public bool Exists(string sName)
        {
            if (m_msxTextures.ContainsKey(sName))
            {               
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Returns null for a Texture2D not mapped in m_axt2Textures, with no id-0 fallback.
        /// </summary>
        public Texture GetTexture(Microsoft.Xna.Framework.Graphics.Texture2D xTexture)
        {
            if (m_axt2Textures.ContainsKey(xTexture))
            {
                return m_axt2Textures[xTexture];
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// An unknown id falls back to id 0 and throws KeyNotFoundException if id 0 is absent.
        /// </summary>
        public Texture GetTexture(uint uiID)
        {
            if (m_muixTextures.ContainsKey(uiID))
            {
                Texture a_Texture = m_muixTextures[uiID];
                if (a_Texture != null)
                {
                    return a_Texture;
                }
                else
                {
                    return m_muixTextures[0];
                }
            }
            else
            {
                return m_muixTextures[0];
            }
        }
        /// <summary>
        /// Removes the wrapper from the list and both lookups but does not dispose its Texture2D.
        /// Removing id 0 makes every fallback lookup throw.
        /// </summary>
        public void Remove(Texture xTexture)
        {
            m_axTextures.Remove(xTexture);
            m_msxTextures.Remove(xTexture.Name);
            m_muixTextures.Remove(xTexture.ID);
        }
        /// <summary>
        /// Leaves m_axt2Textures untouched. New textures get ids from 0 again.
        /// </summary>
        public void Clear()
        {
            m_uiIDCounter = 0;
            m_axTextures.Clear();
            m_msxTextures.Clear();
            m_muixTextures.Clear();
        }
        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
        }
    }
}
