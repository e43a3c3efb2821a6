/*
 * A HUD entity that keeps its own player health while "cutscene" is set: "setRegen" and "crit"
 * flags deal hits, a regen counter heals after a delay, and the health value drives the "2hp" and
 * "1hp" flags and the music's "progress" parameter. Render draws the regen gauge and health line
 * unless "blackbars" is set.
 */
using System;
using Celeste;
using Monocle;
using FMOD.Studio;
using Microsoft.Xna.Framework;
using Celeste.Pico8;
using Celeste.Mod.Entities;

namespace Celeste.Mod.CheeseHelper.Code{
    [CustomEntity("CheeseHelper/boffhpcontroller")]
    public class BoffHPController :Solid{

        public int attackTimer = 0;
        public int attackType = 0;
        public int phase = 0;
        Color hpColor=Color.White;
        Color outlineColor=Color.Black;

        Random rand = new Random();

        /// <summary>
        /// Starts at 100; hits take 11 or 32, and reaching 0 kills the player.
        /// </summary>
        int playerHealth = 100;
        /// <summary>
        /// Grows by 25 per second during an "ouchie" flash and clears at 10, so a flash lasts 0.4
        /// seconds.
        /// </summary>
        float iFrames=0f;

        /// <summary>
        /// Frames since the last hit, capped at 600; healing starts at 480 and the HUD gauge grows
        /// with it.
        /// </summary>
        int healthRegen=0;

        public const float height = -24f;

        public Vector2 velocity = Vector2.Zero;

        public float cutsceneTimer = 0f;

        public int health = 120;
        
        public BoffHPController(EntityData data,Vector2 offset) : base(data.Position + offset, 16f, 16f, false){
            base.Tag = Tags.HUD;

        }
        public override void Awake(Scene scene)
        {
            base.Awake(this.Scene);
        }

        public override void Update(){
            Level level=this.Scene as Level;
            Player player=Engine.Scene.Tracker.GetEntity<Player>();
                         
            if(level.Session.GetFlag("cutscene")){
                // Checked before this frame's hit is applied, so a fatal hit kills on the next
                // frame.
                if(playerHealth<=0){
                    player?.Die(Vector2.Zero);
                }
                // "crit" makes a hit cost 32 and launch the player instead of costing 11 and
                // stopping them; both flags are cleared so each hit counts once.
                if(level.Session.GetFlag("setRegen")&&player!=null){

                    if(!level.Session.GetFlag("crit")){
                        playerHealth-=11;
                        healthRegen=0;
                        level.Session.SetFlag("setRegen",false);
                        Audio.Play("event:/Zenravio/sounds/hitsound");
                        level.Displacement.AddBurst(this.Position,0.4f,36f,60f,0.5f,null,null);
                        player.Speed=Vector2.Zero;
                        hpColor=new Color(249,74,74);
                    }else{
                        playerHealth-=32;
                        healthRegen=0;
                        level.Session.SetFlag("setRegen",false);
                        level.Session.SetFlag("crit",false);
                        Audio.Play("event:/Zenravio/sounds/crithit");
                        level.Displacement.AddBurst(this.Position,0.4f,36f,60f,0.5f,null,null);
                        player.ExplodeLaunch(player.Position,true);
                        hpColor=new Color(249,74,74);
                    }
                }
                if(healthRegen<600){
                    healthRegen++;
                }
                // Heals 1 every 40 frames from 480; at 600 the counter drops back to 560, so
                // healing continues every 40 frames without passing the cap.
                if(healthRegen>=480&&healthRegen%40==0){
                    if(healthRegen>=600){
                        healthRegen=560;
                    }
                    if(playerHealth<100){                
                        playerHealth+=1;
                    }else{
                        playerHealth=100;
                    }
                }
                

                // The outline blinks white on every fifth regen frame while the text color fades
                // from red back to white.
                if(level.Session.GetFlag("ouchie")&&player!=null){
                    if(healthRegen%5==0){
                        outlineColor=Color.White;
                    }else{
                        outlineColor=Color.Black;
                    }
                    iFrames+=(Engine.DeltaTime*25);
                    hpColor=Color.Lerp(new Color(249,74,74),Color.White,iFrames/10);
                    if(iFrames>=10){
                        level.Session.SetFlag("ouchie",false);
                        iFrames=0;
                    }
                }else{
                    outlineColor=Color.Black;
                }

                // Below 30 the music parameter "progress" goes to 2, otherwise 1.
                if(playerHealth<60){
                    level.Session.SetFlag("2hp");
                }else{
                    level.Session.SetFlag("2hp",false);
                }
                if(playerHealth<30){
                    level.Session.SetFlag("1hp");
                    Audio.SetMusicParam("progress",2f);
                }else{
                    level.Session.SetFlag("1hp",false);
                    Audio.SetMusicParam("progress",1f);
                }

            }
            base.Update();
        }
        
        public override void Added(Scene scene){
            base.Added(scene);
        }
        public override void SceneBegin(Scene scene){
            base.SceneBegin(scene);
        }

        public override void SceneEnd(Scene scene){
            base.SceneEnd(scene);
        }

        public override void Render(){
            Player player=Engine.Scene.Tracker.GetEntity<Player>();
            SaveData save=SaveData.Instance;
            Level level=this.Scene as Level;
            if(!level.Session.GetFlag("blackbars")){
                ActiveFont.DrawOutline("|",new Vector2(16f,880f),Vector2.Zero,Vector2.One,new Color(249,74,74),1f,Color.Black);
                ActiveFont.DrawOutline("|",new Vector2(308f,880f),Vector2.Zero,Vector2.One,new Color(249,74,74),1f,Color.Black);
                // One dash per 48 regen frames up to 480, at x 40 + 24 per step: 100 regen frames
                // show dashes for 0, 48 and 96, and a full gauge shows 11, ending at x 280.
                for(int i=0;i<healthRegen;i++){
                    if(i%(48)==0&&i<=480){
                        ActiveFont.DrawOutline("-",new Vector2(40f+((i/48)*(24)),880f),Vector2.Zero,Vector2.One,new Color(249,74,74),1f,Color.Black);    
                    }
                }
                ActiveFont.DrawOutline($"{save.Name}: {playerHealth} / 100",new Vector2(16f,932f),Vector2.Zero,Vector2.One,hpColor,1f,outlineColor);
                base.Render();
            }
        }

        Color GetHue(Vector2 position){
            float range = 280f;
            float num3 = ((position.Length() + (base.Scene.TimeActive * 50f)) % range) / range;
            return Calc.HsvToColor(0.4f + (Calc.YoYo(num3) * 0.4f), 0.4f, 0.9f);
        }

        public override void Removed(Scene scene){
            base.Removed(scene);
        }
    }
}
