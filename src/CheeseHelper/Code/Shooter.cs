/*
 * Provides an interactable launcher that fires a gnome ball in a fixed direction when the player
 * talks to it. Interact spawns a friendly ball at the center with tune 1. The ball carries the
 * direction both in radians and as degree text, which ProjectileReceiver matches against its
 * rcv_angle. Render picks a direction texture from shotDir each frame.
 */
using System;
using Microsoft.Xna.Framework;
using Monocle;
using System.Collections;
using System.Collections.Generic;
using Celeste.Mod.Entities;

namespace Celeste.Mod.CheeseHelper.Code
{
    [CustomEntity(new string[]
    {
        "CheeseHelper/Shooter"
    })]
    public class Shooter : Entity
    {
        public Sprite Sprite;

        private TalkComponent talk;

        private SoundSource chargeSfx;

        // Shot direction in degrees from map data: on screen 0 is right, 90 down, 180 left, 270
        // up.
        public float shotDir;

        private MTexture texture;


        public Shooter(EntityData data, Vector2 offset) : base(data.Position + offset)
        {
            shotDir = data.Float("angle", 0f);

            // The talk zone is 48 px wide and 96 px tall, starting 24 px left of and above the
            // entity, with the prompt drawn 20 px above it.
            Add(talk = new TalkComponent(new Rectangle(-24, -24, 48, 96), new Vector2(-0.5f, -20f), Interact, null));
            Add(chargeSfx = new SoundSource());
        }


        // Fetches the player once, before the loop. While confirm is held it fires a ball from
        // Position and yields 5f, which Monocle's Coroutine treats as a 5-second wait, so it fires
        // at most one ball every 5 seconds. Otherwise it checks again on the next frame.
        public IEnumerator Shootyshoot()
        {
            Player player = Scene.Tracker.GetEntity<Player>();
            while (true)
            {
                Logger.Log(LogLevel.Warn, "CheeseHelper", "rooteen");
                if (player == null)
                {
                    yield return null;
                }
                if (Input.MenuConfirm.Check)
                {
                    if (this != null)
                    {
                        Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this, this.Position, Calc.ToRad(this.shotDir), "" + this.shotDir, 1, false));
                    }
                    yield return 5f;
                }
                yield return null;
            }
        }



        private void Interact(Player player)
        {
            Coroutine autoStopper = new Coroutine(Shootyshoot(), true);
            // Interact itself fires one ball per interaction; tune 1 makes the first receiver it
            // reaches play rcv_ding.
            Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this, Center, Calc.ToRad(shotDir), "" + shotDir, 1, false));
            chargeSfx.Play("event:/char/badeline/boss_bullet", "end", 1f);
            texture = GFX.Game["Zenravio/MountSteep/gnomepuzzle/shooter/right00"];
        }





        public override void Awake(Scene scene)
        {
            Logger.Log(LogLevel.Warn, "CheeseHelper", "got here 1");
            base.Awake(base.Scene);
        }




        public override void Update()
        {
            // Keeps the talk prompt visible every frame once its UI exists.
            if (this.talk.UI != null)
            {
                this.talk.UI.Visible = true;
            }
            base.Update();
            
        }


        public override void Added(Scene scene)
        {
            base.Added(scene);
        }

        public override void SceneBegin(Scene scene)
        {
            base.SceneBegin(scene);
        }

        public override void SceneEnd(Scene scene)
        {
            base.SceneEnd(scene);
        }

        public override void Render()
        {
            // Values other than the four cardinal angles fall back to the right-facing texture.
            if (this.shotDir == 0) { texture = GFX.Game["Zenravio/MountSteep/gnomepuzzle/shooter/right00"]; }
            else
            if (this.shotDir == 90) { texture = GFX.Game["Zenravio/MountSteep/gnomepuzzle/shooter/down00"]; }
            else
            if (this.shotDir == 180) { texture = GFX.Game["Zenravio/MountSteep/gnomepuzzle/shooter/left00"]; }
            else
            if (this.shotDir == 270) { texture = GFX.Game["Zenravio/MountSteep/gnomepuzzle/shooter/up00"]; }
            else { texture = GFX.Game["Zenravio/MountSteep/gnomepuzzle/shooter/right00"]; }


            texture.DrawCentered(Position);

            base.Render();
        }

        public override void Removed(Scene scene)
        {
            base.Removed(scene);
        }

        // Converts degrees to radians; for example, 180 gives π.
        private double ToRadians(double degrees)
        {
            return degrees * (Math.PI / 180);
        }
    }
}
