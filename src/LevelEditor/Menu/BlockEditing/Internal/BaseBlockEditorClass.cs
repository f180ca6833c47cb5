/*
 * Abstract base for one editor panel per kind of block. set stores the owning main editor and the
 * target block, then calls OnSet. Unity's Awake, OnEnable, Start and Update messages are forwarded
 * to protected virtual hooks, so subclasses override those hooks instead of declaring the messages
 * themselves. Subclasses decide which blocks they accept with canEditBlock and write edits back in
 * setValues.
 */
using UnityEngine;

namespace LevelEditor.Menu.BlockEditing.Internal
{
    public abstract class BaseBlockEditorClass : MonoBehaviour
    {

        protected MainBlockEditorClass mainBlockEditor { get; private set; }

        public abstract BaseBlockClass targetBlock { get; set; }

        public void set(MainBlockEditorClass mainBlockEditor_, BaseBlockClass blockToEdit_)
        {
            mainBlockEditor = mainBlockEditor_;
            // targetBlock is assigned before OnSet runs, so OnSet overrides can read the block.
            targetBlock = blockToEdit_;
            OnSet();
        }

        protected virtual void OnSet()
        {

        }

        public void Initialize()
        {
            OnInitialize();
        }

        protected virtual void OnInitialize()
        {
                
        }
        void Awake()
        {
            OnAwake();
        }

        protected virtual void OnAwake()
        {
            
        }

        void OnEnable()
        {
            OnOnEnable();
        }

        protected virtual void OnOnEnable()
        {

        }


        void Start()
        {
            OnStart();
        }

        protected virtual void OnStart()
        {

        }

        void Update()
        {
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
            
        }


        public virtual void OnEnter()
        {
            
        }

        public virtual void OnExit()
        {
            
        }

        public abstract bool canEditBlock(BaseBlockClass block_);

        public abstract void setValues();
    }
}
