using Microsoft.Xna.Framework;
using Monocle;
using System.Collections;
using System.Collections.Generic;
using Celeste.Mod.Entities;

namespace Celeste.Mod.CheeseHelper.Code
{
    // Token: 0x0200000E RID: 14
    [CustomEntity(new string[]
    {
        "CheeseHelper/Shooter"
    })]
    public class Shooter : Entity
    {
        // Token: 0x0400006F RID: 111
       
        public Sprite Sprite;

        // Token: 0x04000072 RID: 114
        private TalkComponent talk;

        // Token: 0x04000073 RID: 115
        private SoundSource chargeSfx;

        // Token: 0x04000074 RID: 116
        public float shotDir;

        // Token: 0x04000075 RID: 117
        private MTexture texture;


        // Token: 0x0600005D RID: 93 RVA: 0x00002828 File Offset: 0x00000A28
        public Shooter(EntityData data, Vector2 offset) : base(data.Position + offset)
        {
            shotDir = data.Float("angle", 0f);

            Add(talk = new TalkComponent(new Rectangle(-24, -24, 48, 96), new Vector2(-0.5f, -20f), Interact, null));
            Add(chargeSfx = new SoundSource());
        }


        // Token: 0x06000060 RID: 96 RVA: 0x000028D0 File Offset: 0x00000AD0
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



        // Token: 0x06000061 RID: 97 RVA: 0x000028D8 File Offset: 0x00000AD8
        private void Interact(Player player)
        {
            Coroutine autoStopper = new Coroutine(Shootyshoot(), true);
            Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this, Center, Calc.ToRad(shotDir), "" + shotDir, 1, false));
            chargeSfx.Play("event:/char/badeline/boss_bullet", "end", 1f);
            texture = GFX.Game["Zenravio/MountSteep/gnomepuzzle/shooter/right00"];
        }





        // Token: 0x06000065 RID: 101 RVA: 0x00002A08 File Offset: 0x00000C08
        public override void Awake(Scene scene)
        {
            Logger.Log(LogLevel.Warn, "CheeseHelper", "got here 1");
            base.Awake(base.Scene);
        }




        // Token: 0x06000067 RID: 103 RVA: 0x00002A31 File Offset: 0x00000C31
        public override void Update()
        {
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

        // Token: 0x0600006B RID: 107 RVA: 0x00002A7C File Offset: 0x00000C7C
        public override void Removed(Scene scene)
        {
            base.Removed(scene);
        }

        // Token: 0x0600006D RID: 109 RVA: 0x00002AFE File Offset: 0x00000CFE
        private double ToRadians(double degrees)
        {
            return degrees * 0.017453292519943295;
        }
    }
}
